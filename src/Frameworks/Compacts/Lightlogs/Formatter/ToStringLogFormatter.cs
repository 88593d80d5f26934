/*
 * Renders a log object through its own ToString; LogStringFormatter sends IConvertible values such
 * as strings and numbers here.
 */
namespace ZenriTec.Frameworks.Compacts.LightLogs.Formatter
{
    using System;

    public class ToStringLogFormatter : ILogStringFormatter
    {
        /// <summary>
        /// æå¿Logè½¬æ¢æåç¬¦ä¸²
        /// </summary>
        /// <param name="log">æ¥å¿æ°æ®</param>
        /// <returns>
        /// æ¥å¿çæåç¬¦ä¸²
        /// [ä¸å«æ¶é´ï¼çº§å«æ¥è¾å®å¿ãå¤çº¿ç¨IDãæ§è¡çº¿ç¨ä¿¡æ¯ç­]
        /// æé åºè¿åï¼å¹¶ä¸å¯è½åå«æ¤é®å¼å³ç³».
        /// </returns>
        public String Render(Object log)
        {
            if (log == null)
            {
                // Null gives null here.
                return null;
            }

            return log.ToString();
        }
    }
}
