/*
 * Round-trips a typed XML message through BinaryXml and checks hex text through NumberConvert. The
 * message is written to bytes with no descriptor and read back with one, whose msg has the same ID
 * 7. The test then checks the byte count, each typed value, and the repeated group under hits. It
 * also checks that reading twice gives two equal but separate trees and leaves the descriptor
 * unchanged.
 */
namespace ca.talvetec.tests.io
{
    using ca.talvetec.utility;
    using ca.talvetec.xml;
    using Xunit;

    public class BinaryXmlTest
    {
        private const string Descriptor =
            "<messages><msg ID=\"7\"><count type=\"i\"/><name type=\"s\"/><ratio type=\"F\"/><scale type=\"f\"/><grade type=\"c\"/>" +
            "<hits><x type=\"h\"/><y type=\"i\"/></hits></msg></messages>";

        [Fact]
        public void SerializesAndDeserializesByFormatDescriptor()
        {
            // The hits element says loop="3" and holds its x/y pair three times, while the
            // descriptor lists the pair only once.
            XmlNode message = Xml.Load(
                "<msg ID=\"7\"><count type=\"i\">-42</count><name type=\"s\">Flèche</name><ratio type=\"F\">0.125</ratio><scale type=\"f\">2.5</scale><grade type=\"c\">5</grade>" +
                "<hits loop=\"3\"><x type=\"h\">1</x><y type=\"i\">10</y><x type=\"h\">2</x><y type=\"i\">20</y><x type=\"h\">-3</x><y type=\"i\">30</y></hits></msg>");
            // This BinaryXml is built with no descriptor, so the size checked next rests on the
            // message's own type attributes.
            byte[] bytes = new BinaryXml().Serialize(message);

            // id 4 + int 4 + string 4+7 (UTF-8) + double 8 + float 4 + byte 1 + loop count 4 + 3 × (short 2 + int 4)
            Assert.Equal(4 + 4 + 11 + 8 + 4 + 1 + 4 + 18, bytes.Length);

            // Each message gets a tree of its own; the descriptor stays as it was.
            BinaryXml binary = new BinaryXml(Xml.Load(Descriptor));
            // The descriptor's text is taken before either read, so comparing it afterwards shows
            // whether deserializing altered it.
            string descriptor = binary.FormatDescriptor.ToString(false);
            XmlNode read = binary.Deserialize(bytes, bytes.Length);
            XmlNode again = binary.Deserialize(bytes, bytes.Length);
            Assert.NotSame(read, again);
            Assert.Equal(read.ToString(false), again.ToString(false));
            Assert.Equal(descriptor, binary.FormatDescriptor.ToString(false));

            // Each type comes back as written: "i" gives -42 and "s" gives the accented name. "F"
            // gives 0.125 and "f" gives 2.5, both exact in binary, so plain equality holds. "c"
            // gives 5.
            Assert.Equal(-42, read.GetChildValueInt("count"));
            Assert.Equal("Flèche", read.GetChildValue("name"));
            Assert.Equal(0.125, read.GetChildValueDouble("ratio"));
            Assert.Equal(2.5, read.GetChildValueDouble("scale"));
            Assert.Equal(5, read.GetChildValueInt("grade"));

            XmlNode hits = read.GetChild("hits");
            // The loop count is restored as an attribute, and the six children are the three x/y
            // pairs in order.
            Assert.Equal(3, hits.GetAttributeValueInt("loop"));
            Assert.Equal(6, hits.NumChildren);
            for (int i = 0; i < 3; i++)
            {
                // The third x is -3, so a two-byte "h" value has to keep its sign through the
                // round trip.
                Assert.Equal(i < 2 ? i + 1 : -3, hits.GetChild("x", i).ValueInt);
                Assert.Equal(10 * (i + 1), hits.GetChild("y", i).ValueInt);
            }
        }

        [Fact]
        public void ConvertsBetweenHexAndDecimal()
        {
            // Letters are read in either case: 1aF = 1×256 + 10×16 + 15 = 431. Writing uses upper
            // case with no leading zeros, and 0 gives "0".
            Assert.Equal(431, NumberConvert.HexToDec("1aF"));
            Assert.Equal("1AF", NumberConvert.DecToHex(431));
            Assert.Equal("0", NumberConvert.DecToHex(0));
            Assert.Equal(255, NumberConvert.HexToDec(NumberConvert.DecToHex(255)));
            // A value with the top bit set is written as eight hex digits rather than with a minus
            // sign, and -1 still reads back as -1.
            Assert.Equal("FF102030", NumberConvert.DecToHex(unchecked((int)0xFF102030)));
            Assert.Equal(-1, NumberConvert.HexToDec(NumberConvert.DecToHex(-1)));
        }
    }
}
