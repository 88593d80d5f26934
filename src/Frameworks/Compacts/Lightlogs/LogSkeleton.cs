using ZenriTec.Frameworks.Compacts.Utilities;
using System;
using System.Linq;

namespace ZenriTec.Frameworks.Compacts.LightLogs
{
    /// <summary>
    /// Base ILog: the two-argument overloads pass a null exception to the abstract per-level
    /// methods, and Log fans out to them. Flush and Dispose do nothing unless overridden.
    /// </summary>
    public abstract class LogSkeleton : ILog
    {

        /// <summary>
        /// 调试级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        /// <param name="exception">异常</param>
        public abstract void D(string tag, object msg, Exception exception);
        /// <summary>
        /// 信息级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        /// <param name="exception">异常</param>
        public abstract void I(string tag, object msg, Exception exception);
        /// <summary>
        /// 警告级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        /// <param name="exception">异常</param>
        public abstract void W(string tag, object msg, Exception exception);
        /// <summary>
        /// 错误级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        /// <param name="exception">异常</param>
        public abstract void E(string tag, object msg, Exception exception);
        /// <summary>
        /// 灾难级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        /// <param name="exception">异常</param>
        public abstract void F(string tag, object msg, Exception exception);
        /// <summary>
        /// 刷新缓冲区（将缓冲区内容写入真实介质中）。
        /// </summary>
        public virtual void Flush()
        {
        }

        /// <summary>
        /// 检查日志级别是否可记录。
        /// </summary>
        /// <param name="level">日志级别。</param>
        /// <returns>如果可写入此级别的日志，则为true，否则为false。</returns>
        /// <remarks>
        /// 该方法的具体实现方式为：
        /// 将<see cref="Config"/>成员的<see cref="LogConfig.Level"/>属性
        /// 的值与<paramref name="level"/>相比较
        /// ，若掩码相匹配返回true，如：
        /// <see cref="Config"/>=<c>LogLevel.Info</c>,
        /// <paramref name="level"/>=<c>LogLevel.Info</c>
        /// ,则返回true。
        /// 若<see cref="Config"/>=<c>LogLevel.Debug+LogLevel.Error</c>,
        /// <paramref name="level"/>=<c>LogLevel.Error</c>
        /// ,同样返回true。
        /// <br/>如果<see cref="Config"/>为null，则认为<see cref="Config"/>=<c>LogLevel.All</c>。
        /// </remarks>
        public virtual bool EnabledLog(LogLevel level)
        {
            // Config is null until LoadConfig is called, which counts as All.
            return EnabledLog(level, Config);
        }

        /// <summary>
        /// 检查日志级别是否可记录。
        /// </summary>
        /// <param name="level">日志级别。</param>
        /// <param name="config">日志对象配置类实例。</param>
        /// <returns>
        /// 如果可写入此级别的日志，则为true，否则为false。</returns>
        /// <remarks>
        /// 详见<see cref="LogSkeleton.EnabledLog(LogLevel)"/>。
        /// </remarks>
        protected bool EnabledLog(LogLevel level, LogConfig config)
        {
            // A missing config enables every level.
            LogLevel defaultLevel = LogLevel.All;
            if (config != null)
            {
                defaultLevel = config.Level;
            }
            // All passes every level at once; any other config is treated as a bit mask.
            if (defaultLevel == LogLevel.All)
            {
                return true;
            }
            else
                if (EnumUtility.Contain((int)defaultLevel, (int)level))
                {
                    // True when every bit of level is set in the configured mask. A level of 0
                    // passes any mask.
                    return true;
                }
            return false;
        }

        /// <summary>
        /// 获取当前实例化日志对象配置类。
        /// </summary>
        public LogConfig Config { get; protected set; }


        /// <summary>
        /// 保存指定的配置实例，并返回该配置实例。
        /// </summary>
        /// <param name="config">新的配置实例。</param>
        /// <returns>新保存的配置实例。</returns>
        public virtual LogConfig LoadConfig(LogConfig config)
        {
            // The config is replaced as a whole; loading null enables all levels again.
            Config = config;
            return Config;
        }


        /// <summary>
        /// 调试级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        public virtual void D(string tag, object msg)
        {
            D(tag, msg, null);
        }
        /// <summary>
        /// 信息级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        public virtual void I(string tag, object msg)
        {
            I(tag, msg, null);
        }
        /// <summary>
        /// 警告级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        public virtual void W(string tag, object msg)
        {
            W(tag, msg, null);
        }
        /// <summary>
        /// 错误级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        public virtual void E(string tag, object msg)
        {
            E(tag, msg, null);
        }
        /// <summary>
        /// 灾难级别日志。
        /// </summary>
        /// <param name="tag">标签</param>
        /// <param name="msg">日志信息</param>
        public virtual void F(string tag, object msg)
        {
            F(tag, msg, null);
        }

        public virtual void Log(LogLevel level,string tag,object msg)
        {
            Log(level, tag, msg, null);
        }

        /// <summary>
        /// A combined level calls each matching per-level method once, always in the order D, I, W,
        /// E, F. For example, Debug|Error calls D and then E. A level holding every bit of All
        /// calls all five. This method does no filtering itself; each per-level method decides
        /// whether to write.
        /// </summary>
        public virtual void Log(LogLevel level, string tag, object msg,Exception exception)
        {
            bool d = false;
            bool i = false;
            bool w = false;
            bool e = false;
            bool f = false;
            // Contain is true only when level holds every bit of All, not just some of them.
            if(EnumUtility.Contain((int)level, (int)LogLevel.All))
            {
                d = true;
                i = true;
                w = true;
                e = true;
                f = true;
            }
            else
            {
                if(EnumUtility.Contain((int)level, (int)LogLevel.Debug))
                {
                    d = true;
                }
                if(EnumUtility.Contain((int)level, (int)LogLevel.Info))
                {
                    i = true;
                }
                if(EnumUtility.Contain((int)level, (int)LogLevel.Warning))
                {
                    w = true;
                }
                if(EnumUtility.Contain((int)level, (int)LogLevel.Error))
                {
                    e = true;
                }
                if(EnumUtility.Contain((int)level, (int)LogLevel.Fatal))
                {
                    f = true;
                }
            }
            if(d)
            {
                D(tag, msg, exception);
            }
            if(i)
            {
                I(tag, msg, exception);
            }
            if (w)
            {
                W(tag, msg, exception);
            }
            if (e)
            {
                E(tag, msg, exception);
            }
            if (f)
            {
                F(tag, msg, exception);
            }

        }


        /// <summary>
        /// 析构当前对象。
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
