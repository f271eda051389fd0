/*
 * A name/value pair whose value is kept as a string and read or written as bool, int or double
 * through typed properties.
 */
using System;
using System.Globalization;

namespace ca.talvetec.xml
{
    public class XmlItem
    {
        public String Name;
        public String Value;

        public bool ValueBool
        {
            get
            {
                // The comparison is case-insensitive, so the setter's "True" reads back as true.
                // Any other text reads as false.
                return this.Value.ToLower() == "true";
            }
            set
            {
                this.Value = value.ToString();
            }
        }

        public int ValueInt
        {
            get
            {
                try
                {
                    // Any parse failure, including empty or non-numeric text, yields 0, which
                    // looks the same as a stored "0".
                    return Convert.ToInt32(this.Value, CultureInfo.InvariantCulture);
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                this.Value = value.ToString();
            }
        }

        public double ValueDouble
        {
            get
            {
                try
                {
                    return Convert.ToDouble(this.Value, CultureInfo.InvariantCulture);
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                // This setter uses the invariant culture, unlike ValueInt's, so a value like 1.5
                // is written with a dot that the getter parses back.
                this.Value = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public XmlItem()
        {
            this.Name = "";
            this.Value = "";
        }

        public XmlItem(String name, String value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}
