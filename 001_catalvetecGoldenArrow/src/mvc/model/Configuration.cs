/*
 * Typed access to AppModel's shared Config store. ConfigParam parses the stored string into an int
 * and writes values back as strings.
 */
using System;
using ca.talvetec.data;
using ca.talvetec.mvc.model;

namespace ca.talvetec.GoldenArrow.mvc.model
{
    public static class Configuration
    {
        private static DataObject Config
        {
            get { return AppModel.Instance.Config; }
        }

        public static int ConfigParam
        {
            get { return Convert.ToInt32(Config.GetValue("ConfigParam")); }
            set { Config.SetValue("ConfigParam", value.ToString()); }
        }
    }
}
