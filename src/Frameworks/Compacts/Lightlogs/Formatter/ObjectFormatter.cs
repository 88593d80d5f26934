/*
 * Renders any object as name=value pairs of its public non-indexed properties, read by reflection
 * and joined with the inherited separator. Each type's property list is looked up once and kept in
 * a static cache guarded by a lock, so later objects of that type skip the reflection lookup.
 */
namespace ZenriTec.Frameworks.Compacts.LightLogs.Formatter
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public class ObjectFormatter : KeyValueLogStringFormatter, ILogStringFormatter
    {
        private static Dictionary<Type, PropertyInfo[]> propsCache = new Dictionary<Type, PropertyInfo[]>();

        /// <summary>
        /// æå¿Logè½¬æ¢æåç¬¦ä¸²
        /// </summary>
        /// <param name="log">æ¥å¿ä¿¡æ¯</param>
        /// <returns>
        /// æ¥å¿çæåç¬¦ä¸²
        /// [ä¸å«æ¶é´ï¼çº§å«æ¥è¾å®å¿ãå¤çº¿ç¨IDãæ§è¡çº¿ç¨ä¿¡æ¯ç­] éè¦å¯¹è±¡ååå·æKeyValueå­å¸å±æ§
        /// eg: $"{k1}=v1|{k2}=v2".
        /// æé åºè¿åï¼å¹¶ä¸å¯è½åå«æ¤é®å¼å³ç³».
        /// </returns>
        public String Render(Object log)
        {
            if (log == null)
            {
                return null;
            }
            List<String> segments = new List<String>();
            Type logType = log.GetType();
            PropertyInfo[] props = GetPropertyInfos(logType);
            if (props == null)
            {
                segments.Add(log.ToString());
            }
            else
            {
                // Pair order follows GetProperties, which .NET does not guarantee to be
                // declaration order.
                foreach (PropertyInfo prop in props)
                {
                    String name = prop.Name;
                    Object value = prop.GetValue(log, null);
                    String sValue = "";
                    if (value != null)
                    {
                        sValue = value.ToString();
                    }
                    // A null property value becomes an empty string; an object with Id=5 and
                    // Name=null renders as Id=5|Name= with the defaults.
                    segments.Add(String.Format(this.Formatter, name, sValue));
                }
            }
            return String.Join(this.Split, segments.ToArray());
        }

        private static PropertyInfo[] GetPropertyInfos(Type type)
        {
            if (type == null)
            {
                return null;
            }
            lock (propsCache)
            {
                if (!propsCache.ContainsKey(type))
                {
                    // Indexers are excluded because GetValue with no index arguments cannot read
                    // them.
                    propsCache[type] = Array.FindAll(type.GetProperties(), o => o.GetIndexParameters().Length == 0);
                }
                return propsCache[type];
            }
        }
    }
}
