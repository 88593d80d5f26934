using System.Collections.Generic;
using System.IO;
using ZenriTec.Frameworks.Compacts.LightLogs;

namespace PEAddInDeployment
{
    /// <summary>
    /// The program's log: the console and a dated file under the exe's Log folder.
    /// </summary>
    static class Logger
    {
        /// <summary>
        /// Built once when the type first initializes, so every caller shares this log until it is
        /// disposed.
        /// </summary>
        private static readonly ILog instance = CreateLog();

        public static ILog Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Sets up one log that writes to both the console and a file log whose folder sits under
        /// the executable's directory.
        /// </summary>
        private static ILog CreateLog()
        {
            var config = new MultiLogConfig();
            config.LogConfigs["console"] = new LogConfig();
            config.LogConfigs["file"] = new FileLogConfig { Folder = Path.Combine(InstallSettings.ExeDir, "Log") };

            var log = new MultiLog();
            log.LoadConfig(config);
            // The keys here match the config entries loaded above.
            log.SetMultiLogs(new Dictionary<string, ILog> { { "console", new ConsoleLog() }, { "file", new FileLog() } }, true);
            return log;
        }
    }
}
