/*
 * Chooses a formatter for a log object by its runtime type and renders it, reusing one cached
 * instance per formatter type.
 */
using System;
using System.Collections.Generic;

namespace ZenriTec.Frameworks.Compacts.LightLogs.Formatter
{
    public static class LogStringFormatter
    {
        private static Dictionary<Type, ILogStringFormatter> mapper = new Dictionary<Type, ILogStringFormatter>();

        static LogStringFormatter()
        {
        }

        /// <summary>
        /// ç»ä¸æ§è¡æ¥å¿è½¬ææå­ç¬¦ä¸²çæ¹æ³
        /// </summary>
        public static String Render(object obj)
        {
            // Null renders as an empty string, not null.
            if(obj == null)
            {
                return "";
            }
            var formatter = default(ILogStringFormatter);
            // IConvertible is tested first, so strings, numbers, enums and DateTime values use
            // plain ToString before any dictionary check.
            if (obj is IConvertible)
            {
                formatter = CreateSingleton<ToStringLogFormatter>();
            }
            else if (obj is IDictionary<String, String> || obj is IDictionary<String, Object>)
            {
                formatter = CreateSingleton<DictionaryFormatter>();
            }
            else
            {
                formatter = CreateSingleton<ObjectFormatter>();
            }
            return formatter.Render(obj);
        }

        /// <summary>
        /// Each formatter type is created lazily under the mapper lock and reused by later calls,
        /// so the key/value formatters keep their default pattern and separator.
        /// </summary>
        private static ILogStringFormatter CreateSingleton<T>() where T : class, ILogStringFormatter,new()
        {
            Type type = typeof(T);
            lock (mapper)
            {
                if (!mapper.ContainsKey(type))
                {
                    mapper[type] = new T();
                }
                return mapper[type];
            }
        }
    }
}
