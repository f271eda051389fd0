using System;

namespace ca.talvetec.utility
{
    /**
     * @brief NunmberConvert is a class for converting numbers. This includes converting between different
     * base metrics. Bin->Dec->Hex->RGB etc
     */
    public class NumberConvert
    {
        /**
         * @brief Converts a hex string into a decimal number
         *
         * @param str The hex string to convert to a decimal number.
         * @return The decimal number
         */
        public static int HexToDec( String str )
        {
            int value = 0;
            int mult;
            for ( int i = str.Length - 1; i >= 0; i-- )
            {
                if ( str[ i ] == 'A' || str[ i ] == 'a' )
                {
                    mult = 10;
                }
                else if ( str[ i ] == 'B' || str[ i ] == 'b' )
                {
                    mult = 11;
                }
                else if ( str[ i ] == 'C' || str[ i ] == 'c' )
                {
                    mult = 12;
                }
                else if ( str[ i ] == 'D' || str[ i ] == 'd' )
                {
                    mult = 13;
                }
                else if ( str[ i ] == 'E' || str[ i ] == 'e' )
                {
                    mult = 14;
                }
                else if ( str[ i ] == 'F' || str[ i ] == 'f' )
                {
                    mult = 15;
                }
                else
                {
                    mult = str[ i ] - '0';
                }

                value += mult * (int)Math.Pow( 16, str.Length - 1 - i );
            }
            return value;
        }

        /**
         * @brief Converts a decimal value into an hex string
         *
         * @param value The decimal value to convert to a hex string.
         * @return The hex string.
         */
        public static String DecToHex( int value )
        {
            byte number = 0;
            // A negative value gives its 32-bit pattern, as a colour's 0xAARRGGBB; HexToDec reads it back
            uint bits = (uint)value;
            String str = bits == 0 ? "0" : "";
            while ( bits > 0 )
            {
                number = (byte)( bits % 16 );
                bits /= 16;

                if ( number == 10 )
                {
                    str = str.Insert( 0, "A" );
                }
                else if ( number == 11 )
                {
                    str = str.Insert( 0, "B" );
                }
                else if ( number == 12 )
                {
                    str = str.Insert( 0, "C" );
                }
                else if ( number == 13 )
                {
                    str = str.Insert( 0, "D" );
                }
                else if ( number == 14 )
                {
                    str = str.Insert( 0, "E" );
                }
                else if ( number == 15 )
                {
                    str = str.Insert( 0, "F" );
                }
                else
                {
                    str = str.Insert( 0, number.ToString() );
                }
            }
            return str;
        }
    }
}
