/*
 * Shared base for loggers that write text lines. Each D, I, W, E and F call goes through
 * WriteFormatLogString, which checks EnabledLog and builds the text with FormatLogString. It then
 * hands the result to the subclass's WriteLine. Formatting either joins time, level, tag, message
 * and exception detail with "$", or returns only the rendered message when OutputRawMessage is
 * set.
 */
using ZenriTec.Frameworks.Compacts.LightLogs.Formatter;
using System;
using System.Linq;

namespace ZenriTec.Frameworks.Compacts.LightLogs
{
    public abstract class StringLogSkeleton : LogSkeleton
    {
        /// <summary>
        /// Receives text that is already filtered and formatted, along with the level it was logged
        /// at.
        /// </summary>
        protected abstract void WriteLine(LogLevel level, string str);


        public override void D(string tag, object msg, Exception exception)
        {
            WriteFormatLogString(LogLevel.Debug, tag, msg, exception);
        }
        public override void I(string tag, object msg, Exception exception)
        {
            WriteFormatLogString(LogLevel.Info, tag, msg, exception);
        }

        public override void W(string tag, object msg, Exception exception)
        {
            WriteFormatLogString(LogLevel.Warning, tag, msg, exception);
        }

        public override void E(string tag, object msg, Exception exception)
        {
            WriteFormatLogString(LogLevel.Error, tag, msg, exception);
        }

        public override void F(string tag, object msg, Exception exception)
        {
            WriteFormatLogString(LogLevel.Fatal, tag, msg, exception);
        }

        public virtual bool OutputRawMessage { get; set; }

        /// <summary>
        /// How much exception detail appears depends on the level. Fatal gets FormatFullException,
        /// Error gets type, message and stack, and other levels get type and message. Fatal is
        /// tested first.
        /// </summary>
        protected virtual string FormatLogString(LogLevel level, string tag, object msg, Exception exception)
        {
            if (!OutputRawMessage)
            {
                // Local time to the second.
                string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string levelString = level.ToString();
                string exceptionContent = "";
                if (exception != null)
                {
                    if(Utilities.EnumUtility.Contain((int)level,(int)LogLevel.Fatal))
                    {
                        exceptionContent = LogExtension.FormatFullException(exception);
                    }
                    else if (Utilities.EnumUtility.Contain((int)level, (int)LogLevel.Error))
                    {
                        exceptionContent = LogExtension.FormatExceptionStack(exception);
                    }
                    else
                    {
                        exceptionContent = LogExtension.FormatException(exception);
                    }
                }
                string[] strs = null;
                if (string.IsNullOrEmpty(exceptionContent))
                {
                    // Without exception content the line has four fields, for example
                    // "time$Info$tag$message". The fifth field is added only when non-empty.
                    strs = new string[] { time, levelString, tag, LogStringFormatter.Render(msg) };
                }
                else
                {
                    strs = new string[] { time, levelString, tag, LogStringFormatter.Render(msg), exceptionContent };
                }
                return string.Join("$", strs);
            }
            else
            {
                // Raw mode drops the time, level, tag and exception, and keeps only the rendered
                // message.
                return LogStringFormatter.Render(msg);
            }
        }

        public void WriteFormatLogString(LogLevel level,string tag,object msg,Exception exception)
        {
            if(EnabledLog(level))
            {
                // A failure while formatting or writing is caught and printed to the console with
                // a "logerror=>" prefix instead of reaching the caller.
                try {
                    WriteLine(level, this.FormatLogString(level, tag, msg, exception));
                }
                catch (Exception exp)
                {
                    Console.WriteLine("logerror=>" + LogExtension.FormatFullException(exp));
                }
            }
        }

    }
}
