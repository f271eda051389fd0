/*
 * Writes a key=value file to a temporary path, imports it into Locale under "en", and checks
 * lookups and the filling of {0}/{1} parameters. The file is deleted even if an assert fails.
 */
namespace ca.talvetec.tests.io
{
    using System;
    using System.IO;
    using ca.talvetec.data;
    using Xunit;

    public class LocaleTest
    {
        [Fact]
        public void ImportsKeyValueLinesAndFillsParameters()
        {
            string path = Path.Combine(Path.GetTempPath(), "iotest-" + Guid.NewGuid().ToString("N") + ".txt");
            // The file holds a # line that is skipped, two pairs, and a line without '=' that is
            // dropped. Sum=a=b shows that only the first '=' splits key from value.
            File.WriteAllText(path, "# comment=skipped\nGreeting=Hello {0}, level {1}\nSum=a=b\nno separator\n");
            try
            {
                Locale locale = new Locale();
                locale.Import(path, "en");

                Assert.Equal("en", locale.LocaleCode);
                Assert.Equal("Hello Robin, level 3", locale.GetValue("Greeting", new string[] { "Robin", "3" }));
                Assert.Equal("a=b", locale.GetValue("Sum", null));
                Assert.Null(locale.GetValue("# comment"));
                // Only Greeting and Sum are kept.
                Assert.Equal(2, locale.Dictionary.Count);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
