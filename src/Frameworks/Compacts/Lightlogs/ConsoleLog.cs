/*
 * Writes formatted log lines to the console, tinting each line by its level. StringLogSkeleton
 * does the level filtering and text formatting and then calls WriteLine. This class only picks a
 * color from a static table, writes the line, and puts the previous foreground color back.
 */
using ZenriTec.Frameworks.Compacts.LightLogs;
using System;
using System.Collections.Generic;

namespace ZenriTec.Frameworks.Compacts.LightLogs
{
    public class ConsoleLog:StringLogSkeleton
    {

        /// <summary>
        /// Shared by all instances and filled once in the static constructor. Any level without an
        /// entry keeps the console's current color.
        /// </summary>
        private static Dictionary<LogLevel,ConsoleColor> LogLevelConsoleColorMapper;
        static ConsoleLog()
        {
            LogLevelConsoleColorMapper = new Dictionary<LogLevel, ConsoleColor>();
            LogLevelConsoleColorMapper[LogLevel.Debug] = ConsoleColor.White;
            LogLevelConsoleColorMapper[LogLevel.Info] = ConsoleColor.Cyan;
            LogLevelConsoleColorMapper[LogLevel.Warning] = ConsoleColor.Yellow;
            LogLevelConsoleColorMapper[LogLevel.Error] = ConsoleColor.Red;
            LogLevelConsoleColorMapper[LogLevel.Fatal] = ConsoleColor.DarkRed;
        }

        /// <summary>
        /// Returns a logger whose Config is set and enables every level, so callers get a non-null
        /// Config they can change later.
        /// </summary>
        public static ConsoleLog CreateDefault()
        {
            ConsoleLog log = new ConsoleLog();
            LogConfig config = new LogConfig();
            config.Level = LogLevel.All;
            log.LoadConfig(config);
            return log;
        }

        protected override void WriteLine(LogLevel level, string str)
        {
            ConsoleColor originalColor = Console.ForegroundColor;
            ConsoleColor levelColor;
            // A level with no entry, such as All, falls back to the current color.
            if (!LogLevelConsoleColorMapper.TryGetValue(level,out levelColor))
            {
                levelColor = originalColor;
            }
            Console.ForegroundColor = levelColor;
            Console.WriteLine(str);
            // Puts back the color read before writing, so later console output is not left tinted.
            Console.ForegroundColor = originalColor;
        }
    }
}
