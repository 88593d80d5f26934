/*
 * Holds the level mask a logger filters on. A new instance enables all levels.
 */
namespace ZenriTec.Frameworks.Compacts.LightLogs
{
    /// <summary>
    /// 日志对象的配置类。
    /// </summary>
    public class LogConfig
    {
        public LogLevel Level { get; set; }
        public LogConfig()
        {
            Level = LogLevel.All;
        }
    }
}
