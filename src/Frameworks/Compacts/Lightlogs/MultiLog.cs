/*
 * Fans one log call out to a list of child loggers. The children are registered by name through
 * SetMultiLog. Each name must be a key in the MultiLogConfig loaded with LoadConfig, and the child
 * receives that key's config. A write passes two filters: this logger's own level mask, then each
 * child's EnabledLog. After that the child gets Log(level, ...).
 */
using ZenriTec.Frameworks.Compacts.Utilities;
using System;
using System.Collections.Generic;

namespace ZenriTec.Frameworks.Compacts.LightLogs
{
    public class MultiLog : LogSkeleton
    {
        private List<ILog> logs = new List<ILog>();

        public IEnumerable<ILog> Logs
        {
            get { return logs; }
        }

        /// <summary>
        /// This is null unless LoadConfig was given a MultiLogConfig. In that case SetMultiLog adds
        /// nothing.
        /// </summary>
        public MultiLogConfig Configs
        {
            get { return Config as MultiLogConfig; }
        }


        public override void Flush()
        {
            foreach (var log in Logs)
            {
                log.Flush();
            }
        }

        /// <summary>
        /// Returns false and skips the logger when the name has no config. The same logger can be
        /// added more than once, and it then writes twice.
        /// </summary>
        public bool SetMultiLog(string name, ILog settinglog)
        {
            bool isSucceed = false;
            if (Configs != null && Configs.LogConfigs != null)
            {
                var mapper = Configs.LogConfigs;
                if (mapper.ContainsKey(name))
                {
                    settinglog.LoadConfig(mapper[name]);
                    logs.Add(settinglog);
                    isSucceed = true;
                }
            }
            return isSucceed;
        }

        /// <summary>
        /// With clear false, the loggers are appended to the existing ones. Each entry's success
        /// flag is discarded.
        /// </summary>
        public void SetMultiLogs(Dictionary<string, ILog> settinglogs, bool clear)
        {
            if (clear)
            {
                logs.Clear();
            }
            foreach (var item in settinglogs)
            {
                var setting = item.Value;
                var name = item.Key;
                this.SetMultiLog(name, setting);
            }
        }


        public override void D(string tag, object msg, Exception exception)
        {
            MultiWriteLog(LogLevel.Debug, tag, msg, exception);
        }

        public override void I(string tag, object msg, Exception exception)
        {
            MultiWriteLog(LogLevel.Info, tag, msg, exception);
        }

        public override void W(string tag, object msg, Exception exception)
        {
            MultiWriteLog(LogLevel.Warning, tag, msg, exception);
        }

        public override void E(string tag, object msg, Exception exception)
        {
            MultiWriteLog(LogLevel.Error, tag, msg, exception);
        }

        public override void F(string tag, object msg, Exception exception)
        {
            MultiWriteLog(LogLevel.Fatal, tag, msg, exception);
        }

        private void MultiWriteLog(LogLevel level, string tag, object msg, Exception exception)
        {
            // Checked once here, against this logger's own Config, before any child is visited.
            if (EnabledLog(level))
            {
                foreach (var log in logs)
                {
                    if (log.EnabledLog(level))
                    {
                        // In a LogSkeleton child, Log dispatches the single level back to D, I, W,
                        // E or F.
                        log.Log(level, tag, msg, exception);
                    }
                }
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Disposes every child and empties the list. Later writes reach no logger.
            foreach (var log in logs)
            {
                log.Dispose();
            }
            logs.Clear();
        }
    }
}
