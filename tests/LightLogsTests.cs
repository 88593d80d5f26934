/*
 * Drives the log classes through their public calls and checks what reaches disk or the console.
 * xUnit builds a new instance per test, so each test writes under its own temp folder, and Dispose
 * deletes that folder. A log named "x" writes into folder/x, and Read decodes that log's file for
 * today. Read returns null when no file exists yet, which lets buffered tests tell lines held in
 * memory from lines written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using ZenriTec.Frameworks.Compacts.LightLogs;
using ZenriTec.Frameworks.Compacts.LightLogs.Formatter;

namespace PEAddInDeployment.Tests
{
    public class LightLogsTests : IDisposable
    {
        private static readonly string NL = Environment.NewLine;
        /// <summary>
        /// Start of every non-raw line: a timestamp such as yyyy-MM-dd HH:mm:ss, then the '$'
        /// separator that also splits level, tag and message.
        /// </summary>
        private const string LinePrefix = @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\$";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "lightlogs-" + Guid.NewGuid().ToString("n"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private static FileLog CreateFileLog(FileLogConfig config)
        {
            var log = new FileLog();
            log.LoadConfig(config);
            return log;
        }

        /// <summary>
        /// Raw mode, the default here, writes only the message text. A buffer of 0 writes each line
        /// at once, so most assertions compare plain lines.
        /// </summary>
        private FileLogConfig Config(string name, bool raw = true, int buffer = 0, LogLevel level = LogLevel.All)
        {
            return new FileLogConfig { Folder = Path.Combine(folder, name), RawMessage = raw, Buffer = buffer, Level = level };
        }

        private string LogFile(string name)
        {
            return Path.Combine(folder, name, DateTime.Now.ToString("yyyyMMdd") + ".log");
        }

        private string Read(string name)
        {
            var file = LogFile(name);
            // Files are UTF-16 with a byte-order mark, which decodes to U+FEFF and is trimmed so
            // only the lines are compared.
            return File.Exists(file) ? Encoding.Unicode.GetString(File.ReadAllBytes(file)).TrimStart('\uFEFF') : null;
        }

        [Fact]
        public void FileLogWritesDatedUnicodeFileThroughItsBuffer()
        {
            var log = CreateFileLog(Config("a"));
            log.I("tag", "first");
            // Exact bytes: one UTF-16 preamble, then the message and a newline, with no timestamp
            // or level.
            Assert.Equal(Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes("first" + NL)), File.ReadAllBytes(LogFile("a")));

            var buffered = CreateFileLog(Config("b", buffer: 3));
            buffered.I("tag", "1");
            buffered.I("tag", "2");
            // With a buffer of 3, two lines stay in memory and the file does not exist yet.
            Assert.Null(Read("b"));
            buffered.I("tag", "3");
            // The third line fills the buffer, and all three are written in call order.
            Assert.Equal("1" + NL + "2" + NL + "3" + NL, Read("b"));

            buffered.I("tag", "4");
            // Dispose writes out the partly filled buffer, so the fourth message is kept.
            buffered.Dispose();
            Assert.Equal("1" + NL + "2" + NL + "3" + NL + "4" + NL, Read("b"));

            CreateFileLog(Config("c", raw: false)).W("tag", "msg");
            // Non-raw form is timestamp$level name$tag$message.
            Assert.Matches(LinePrefix + @"Warning\$tag\$msg" + NL + "$", Read("c"));
        }

        [Fact]
        public void LevelsFilterWhatIsWritten()
        {
            // Level is a flag set: Warning|Error lets only W and E through, while All keeps every
            // call.
            foreach (var log in new[] { CreateFileLog(Config("some", level: LogLevel.Warning | LogLevel.Error)), CreateFileLog(Config("all")) })
            {
                log.D("tag", "d");
                log.I("tag", "i");
                log.W("tag", "w");
                log.E("tag", "e");
            }

            Assert.Equal("w" + NL + "e" + NL, Read("some"));
            Assert.Equal("d" + NL + "i" + NL + "w" + NL + "e" + NL, Read("all"));
        }

        [Fact]
        public void MultiLogReachesEveryConfiguredLog()
        {
            var config = new MultiLogConfig();
            config.LogConfigs["warn"] = Config("warn", level: LogLevel.Warning);
            config.LogConfigs["buffered"] = Config("buffered", buffer: 5);
            var warn = new FileLog();
            var buffered = new FileLog();
            var other = new FileLog();
            var multi = new MultiLog();
            multi.LoadConfig(config);

            // Only logs whose key is in LogConfigs are kept, here warn then buffered, and each
            // gets the very same config object. "other" has no entry, so it is left out and stays
            // unconfigured.
            multi.SetMultiLogs(new Dictionary<string, ILog> { { "warn", warn }, { "buffered", buffered }, { "other", other } }, true);

            Assert.Equal(new ILog[] { warn, buffered }, multi.Logs.ToArray());
            Assert.Same(config.LogConfigs["warn"], warn.Config);
            Assert.Same(config.LogConfigs["buffered"], buffered.Config);
            Assert.Null(other.Config);

            multi.I("tag", "info");
            multi.W("tag", "warning");
            // The warning-only log drops the Info line, while the buffer of 5 still holds both
            // lines of the other log.
            Assert.Equal("warning" + NL, Read("warn"));
            Assert.Null(Read("buffered"));

            multi.Flush();
            Assert.Equal("info" + NL + "warning" + NL, Read("buffered"));

            multi.E("tag", "error");
            multi.Dispose();
            Assert.Equal("info" + NL + "warning" + NL + "error" + NL, Read("buffered"));
            // Dispose writes the held error line and then empties Logs.
            Assert.Empty(multi.Logs);
        }

        [Fact]
        public void MessagesAndExceptionsAreFormatted()
        {
            Assert.Equal("text", LogStringFormatter.Render("text"));
            // Non-string objects become Name=value pairs of their properties joined by '|'. A List
            // shows Capacity and Count, not its items, and a null dictionary value renders empty.
            Assert.Equal("Name=a|Count=2", LogStringFormatter.Render(new { Name = "a", Count = 2 }));
            Assert.Equal("Capacity=4|Count=2", LogStringFormatter.Render(new List<int> { 1, 2 }));
            Assert.Equal("k1=v1|k2=", LogStringFormatter.Render(new Dictionary<string, string> { { "k1", "v1" }, { "k2", null } }));
            Assert.Equal("k1=1|k2=", LogStringFormatter.Render(new Dictionary<string, object> { { "k1", 1 }, { "k2", null } }));

            Exception thrown;
            // The exception is thrown rather than just constructed so StackTrace is filled, since
            // the Error and Fatal lines must name this method.
            try
            {
                throw new InvalidOperationException("outer", new ArgumentException("inner"));
            }
            catch (Exception ex)
            {
                thrown = ex;
            }
            var log = CreateFileLog(Config("ex", raw: false));
            log.W("tag", "w", thrown);
            log.E("tag", "e", thrown);
            log.F("tag", "f", thrown);

            var text = Read("ex");
            // Warning gives each exception in the inner chain as Type:message, joined by CRLF and
            // "->", with no stack.
            Assert.Contains("$Warning$tag$w$InvalidOperationException:outer\r\n->ArgumentException:inner" + NL, text);
            Assert.Matches(@"\$Error\$tag\$e\$InvalidOperationException:outer:\s+at .*MessagesAndExceptionsAreFormatted.*\r\n->ArgumentException:inner:" + NL, text);
            // Fatal switches to '|'-separated key=value fields, and source is the throwing
            // assembly's name.
            Assert.Matches(@"\$Fatal\$tag\$f\$type=InvalidOperationException\|msg=outer\|source=PEAddInDeployment.Tests\|stack=\s*at [^\r\n]*MessagesAndExceptionsAreFormatted", text);
        }

        [Fact]
        public void ConsoleLogWritesTheFormattedLine()
        {
            // The console writer is swapped and restored in finally; with parallel runs off for
            // the assembly, no other test writes meanwhile.
            var original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                ConsoleLog.CreateDefault().I("tag", new { Name = "a" });
            }
            finally
            {
                Console.SetOut(original);
            }

            Assert.Matches(LinePrefix + @"Info\$tag\$Name=a" + NL + "$", output.ToString());
        }
    }
}
