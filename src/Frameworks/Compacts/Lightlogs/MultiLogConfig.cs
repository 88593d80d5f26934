/*
 * Maps names to child configs. MultiLog adds a child only when its name is a key here.
 */
using System.Collections.Generic;

namespace ZenriTec.Frameworks.Compacts.LightLogs
{
    public class MultiLogConfig : LogConfig
    {

        public Dictionary<string, LogConfig> LogConfigs { get; set; }

        public MultiLogConfig()
        {
            LogConfigs = new Dictionary<string, LogConfig>();
        }
    }
}
