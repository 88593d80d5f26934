using System;

namespace ZenriTec.Frameworks.Compacts.LightLogs
{
    /// <summary>
    /// 虚拟日志。
    /// </summary>
    /// <remarks>
    /// 此日志对象不会做任何日志记录功能。
    /// 同时此对象还是个单例模式(<seealso cref="Instance"/>)。
    /// </remarks>
    public class DummyLog : ILog
    {
        /// <summary>
        /// Created once when the type initializes; every caller of Instance shares this one object.
        /// </summary>
        private static DummyLog instance = new DummyLog();
        /// <summary>
        /// 虚拟类单例。
        /// </summary>
        public static DummyLog Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns the given config without storing it, so nothing loaded here changes how this log
        /// behaves.
        /// </summary>
        public LogConfig LoadConfig(LogConfig config)
        {
            // The same reference comes back, which lets callers chain it like a real LoadConfig.
            return config;
        }

        /// <summary>
        /// 调试级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        public void D(string tag, object msg)
        {
            // Do nothing.
        }

        /// <summary>
        /// 调试级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        /// <param name="exception">异常</param>
        public void D(string tag, object msg, Exception exception)
        {
            // Do nothing.
        }

        /// <summary>
        /// 错误级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        public void E(string tag, object msg)
        {
            // Do nothing.
        }

        /// <summary>
        /// 错误级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        /// <param name="exception">异常</param>
        public void E(string tag, object msg, Exception exception)
        {
            // Do nothing.
        }

        /// <summary>
        /// Always false, so callers that check EnabledLog before building a message skip that work
        /// entirely when this log is in use.
        /// </summary>
        public bool EnabledLog(LogLevel level)
        {
            // The level is ignored: no level is ever reported as enabled, whatever config was
            // passed to LoadConfig.
            return false;
        }

        /// <summary>
        /// 灾难级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        public void F(string tag, object msg)
        {
            // Do nothing.
        }

        /// <summary>
        /// 灾难级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        /// <param name="exception">异常</param>
        public void F(string tag, object msg, Exception exception)
        {
            // Do nothing.
        }

        /// <summary>
        /// 信息级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        public void I(string tag, object msg)
        {
            // Do nothing.
        }

        /// <summary>
        /// 信息级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        /// <param name="exception">异常</param>
        public void I(string tag, object msg, Exception exception)
        {
            // Do nothing.
        }

        /// <summary>
        /// 自定义日志。
        /// </summary>
        /// <param name="level">自定义日志级别</param>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        public void Log(LogLevel level, string tag, object msg)
        {
            // Do nothing.
        }

        /// <summary>
        /// 自定义日志。
        /// </summary>
        /// <param name="level">自定义日志级别</param>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        /// <param name="exception">异常</param>
        public void Log(LogLevel level, string tag, object msg, Exception exception)
        {
            // Do nothing.
        }

        /// <summary>
        /// 警告级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        public void W(string tag, object msg)
        {
            // Do nothing.
        }

        /// <summary>
        /// 警告级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        /// <param name="exception">异常</param>
        public void W(string tag, object msg, Exception exception)
        {
            // Do nothing.
        }

        /// <summary>
        /// 刷新缓冲区（将缓冲区内容写入真实介质中）。
        /// </summary>
        public void Flush()
        {
            // Do nothing.
        }

        /// <summary>
        /// 析构该虚拟日志对象。
        /// </summary>
        public void Dispose()
        {
            // Do nothing.
        }
    }
}
