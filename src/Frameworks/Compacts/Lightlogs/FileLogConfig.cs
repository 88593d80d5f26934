using System;

namespace ZenriTec.Frameworks.Compacts.LightLogs
{
    /// <summary>
    /// Extends LogConfig, so Level starts at All unless it is set. The shown code only stores these
    /// values.
    /// </summary>
    public class FileLogConfig : LogConfig
    {
        /// <summary>
        /// 获取或设置文件日志的目录。
        /// </summary>
        public string Folder { get; set; }
        /// <summary>
        /// 获取或设置文件日志的文件名称的格式。
        /// </summary>
        public string FileFormat { get; set; }
        /// <summary>
        /// 获取或设置文件日志的缓存区大小（单位：字节）。
        /// </summary>
        public int Buffer { get; set; }
        /// <summary>
        /// 原生系统消息输出
        /// </summary>
        public bool RawMessage { get; set; }
    }
}
