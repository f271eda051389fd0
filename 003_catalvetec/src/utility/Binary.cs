using System;
using System.Text;

namespace ca.talvetec.utility
{
    /**
     * @brief Binary converts numbers and text to and from their bytes in little-endian order (the
     * order of BMP, WAV and binary xml). Readers take the value from the first bytes of the array,
     * so a larger reused buffer may be passed. SwapEndian turns big-endian bytes (TTF) around.
     */
    public static class Binary
    {
        private static byte[] Little( byte[] bytes )
        {
            if ( !BitConverter.IsLittleEndian )
            {
                Array.Reverse( bytes );
            }
            return bytes;
        }

        private static byte[] Native( byte[] bytes, int size )
        {
            byte[] value = new byte[ size ];
            Array.Copy( bytes, value, size );
            return Little( value );
        }

        public static byte[] IntToBinary( int value )
        {
            return Little( BitConverter.GetBytes( value ) );
        }

        public static byte[] ShortToBinary( short value )
        {
            return Little( BitConverter.GetBytes( value ) );
        }

        public static byte[] FloatToBinary( float value )
        {
            return Little( BitConverter.GetBytes( value ) );
        }

        public static byte[] DoubleToBinary( double value )
        {
            return Little( BitConverter.GetBytes( value ) );
        }

        /**
         * @brief One byte per character (ASCII).
         */
        public static byte[] ToBinary( string value )
        {
            return Encoding.ASCII.GetBytes( value );
        }

        /**
         * @brief Returns a copy of the bytes in reverse order.
         */
        public static byte[] SwapEndian( byte[] bytes )
        {
            byte[] swapped = (byte[])bytes.Clone();
            Array.Reverse( swapped );
            return swapped;
        }

        public static int BinaryToInt( byte[] bytes )
        {
            return BitConverter.ToInt32( Native( bytes, 4 ), 0 );
        }

        public static uint BinaryToUInt( byte[] bytes )
        {
            return BitConverter.ToUInt32( Native( bytes, 4 ), 0 );
        }

        public static short BinaryToShort( byte[] bytes )
        {
            return BitConverter.ToInt16( Native( bytes, 2 ), 0 );
        }

        public static ushort BinaryToUShort( byte[] bytes )
        {
            return BitConverter.ToUInt16( Native( bytes, 2 ), 0 );
        }

        public static float BinaryToFloat( byte[] bytes )
        {
            return BitConverter.ToSingle( Native( bytes, 4 ), 0 );
        }

        public static double BinaryToDouble( byte[] bytes )
        {
            return BitConverter.ToDouble( Native( bytes, 8 ), 0 );
        }

        /**
         * @brief The whole array as ASCII text.
         */
        public static string BinaryToString( byte[] bytes )
        {
            return Encoding.ASCII.GetString( bytes, 0, bytes.Length );
        }
    }
}
