/*
 * Declares severity levels as bit flags and the logging contract: one method per level, D, I, W, E
 * and F, each with an optional exception, plus level-taking Log, a level check, config loading and
 * Flush.
 */
using System;

namespace ZenriTec.Frameworks.Compacts.LightLogs
{
    [Flags]
    public enum LogLevel
    {
        /// <summary>
        /// Each level is a distinct bit, so levels combine with |: Info|Error is 4|16 = 20. All is
        /// bit 1 on its own, not the union of the others.
        /// </summary>
        All = 1,
        Debug = 1 << 1,
        Info = 1 << 2,
        Warning = 1 << 3,
        Error = 1 << 4,
        Fatal = 1 << 5,
    }

    public interface ILog : IDisposable
    {
        LogConfig LoadConfig(LogConfig config);
        void D(string tag, object msg);
        void D(string tag, object msg, Exception exception);
        void E(string tag, object msg);
        void E(string tag, object msg, Exception exception);
        bool EnabledLog(LogLevel level);
        void F(string tag, object msg);
        void F(string tag, object msg, Exception exception);
        void I(string tag, object msg);
        void I(string tag, object msg, Exception exception);
        void Log(LogLevel level, string tag, object msg);
        void Log(LogLevel level, string tag, object msg, Exception exception);
        /// <summary>
        /// [StringParamateApi] Warning çº§å«çæç¥­æ¥å¿çæ¹æ³
        /// </summary>
        /// <param name="tag">æ¯æç¥­é²æ¹æ³ä¸­çå­åçæ ç­¾</param>
        void W(string tag, object msg);
        void W(string tag, object msg, Exception exception);
        void Flush();
    }
}
