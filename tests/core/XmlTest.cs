/*
 * Checks the xml reader and writer: parsing, queries by name and index, defaults for missing data,
 * escaping, compact and indented output, and number formatting that does not depend on the
 * culture.
 */
namespace ca.talvetec.tests.core
{
    using System.Globalization;
    using ca.talvetec.xml;
    using Xunit;

    public class XmlTest
    {
        [Fact]
        public void ParsesQueriesAndWritesBack()
        {
            XmlNode root = Xml.Load(
                "<scene name=\"game\" w=\"800\">" +
                "<model name=\"bow\" scale=\"1.5\" visible=\"true\" />" +
                "<title>Golden &amp; co</title>" +
                "<model name=\"arrow\" />" +
                "</scene>");

            Assert.Equal("scene", root.Name);
            Assert.Equal(800, root.GetAttributeValueInt("w"));
            // The count includes title, not just the two model elements.
            Assert.Equal(3, root.NumChildren);
            Assert.Equal(1.5, root.GetChild("model").GetAttributeValueDouble("scale"));
            Assert.True(root.GetChild("model").GetAttributeValueBool("visible"));
            Assert.Equal("arrow", root.GetChild("model", 1).GetAttributeValue("name"));
            Assert.Same(root, root.GetChild("model", 1).Parent);
            // GetChildren gathers the matches under a new node, yet each match keeps root as its
            // Parent, as checked next.
            XmlNode models = root.GetChildren("model");
            Assert.Equal(2, models.NumChildren);
            Assert.Same(root, models.GetChild(1).Parent);
            Assert.Equal("Golden & co", root.GetChildValue("title"));
            Assert.Null(root.GetChild("model", 2));
            // A missing attribute reads as an empty string, whereas a missing child gives null
            // just above.
            Assert.Equal("", root.GetAttributeValue("missing"));

            root.SetChildValueInt("score", 42);
            // The ampersand read as &amp; is written back as the numeric reference &#38;; passing
            // false puts the whole tree on one line.
            Assert.Equal(
                "<scene name=\"game\" w=\"800\">" +
                "<model name=\"bow\" scale=\"1.5\" visible=\"true\" />" +
                "<title>Golden &#38; co</title>" +
                "<model name=\"arrow\" />" +
                "<score>42</score>" +
                "</scene>",
                root.ToString(false));
            // With no argument, each child goes on its own line, indented by one tab.
            Assert.Equal(
                "<scene name=\"game\" w=\"800\">\n" +
                "\t<model name=\"bow\" scale=\"1.5\" visible=\"true\" />\n" +
                "\t<title>Golden &#38; co</title>\n" +
                "\t<model name=\"arrow\" />\n" +
                "\t<score>42</score>\n" +
                "</scene>",
                root.ToString());
        }

        [Fact]
        public void LoadGivesNullForMalformedText()
        {
            // Mismatched tags make Load return null rather than throw.
            Assert.Null(Xml.Load("<a><b></a>"));
        }

        [Fact]
        public void WritesAnAttributeWithoutValueAsEmpty()
        {
            XmlNode node = Xml.Load("<a x=\"1\" />");
            node.AddAttribute(new XmlItem("y", null));

            Assert.Equal("<a x=\"1\" y=\"\" />", node.ToString(false));
        }

        [Fact]
        public void NewlinesSurviveARoundTrip()
        {
            XmlNode node = Xml.Load("<a />");
            node.SetAttributeValue("text", "one\ntwo");
            node.SetChildValue("note", "three\nfour");

            // A literal newline inside an attribute would be read back as a space under XML
            // attribute-value normalization, so this round trip holds only if the writer escapes
            // it.
            XmlNode copy = Xml.Load(node.ToString(false));

            Assert.Equal("one\ntwo", copy.GetAttributeValue("text"));
            Assert.Equal("three\nfour", copy.GetChildValue("note"));
        }

        [Fact]
        public void NewDoubleAttributeIgnoresTheCulture()
        {
            CultureInfo saved = CultureInfo.CurrentCulture;
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            // With this culture, formatting through the current culture would give "1,5" instead
            // of the expected "1.5".
            comma.NumberFormat.NumberDecimalSeparator = ",";
            try
            {
                CultureInfo.CurrentCulture = comma;
                XmlNode node = Xml.Load("<a />");
                node.SetAttributeValueDouble("scale", 1.5);

                Assert.Equal("<a scale=\"1.5\" />", node.ToString(false));
            }
            finally
            {
                // Restored in finally so that a failing assertion does not leave the comma culture
                // on the thread for later tests.
                CultureInfo.CurrentCulture = saved;
            }
        }
    }
}
