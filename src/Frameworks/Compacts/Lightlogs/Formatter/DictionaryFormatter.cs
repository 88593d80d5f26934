/*
 * Renders a dictionary with string keys as one line of key/value text, formatting each entry with
 * the inherited Formatter pattern and joining the entries with Split. Dictionaries with string
 * values and with object values are handled alike; any other input yields null.
 */
namespace ZenriTec.Frameworks.Compacts.LightLogs.Formatter
{
    using System;
    using System.Collections.Generic;

    public class DictionaryFormatter : KeyValueLogStringFormatter, ILogStringFormatter
    {
        /// <summary>
        /// æå¿Logè½¬æ¢æåç¬¦ä¸²
        /// </summary>
        /// <param name="log">ç¥ç«æ¥å¿ä¿¡æ¯</param>
        /// <returns>
        /// æ¥å¿çæåç¬¦ä¸²
        /// [ä¸å«æ¶é´ï¼çº§å«æ¥è¾å®å¿ãå¤çº¿ç¨IDãæ§è¡çº¿ç¨ä¿¡æ¯ç­] éè¦å¯¹è±¡ååå·æKeyValueå­å¸å±æ§
        /// eg: $"{k1}=v1|{k2}=v2".
        /// æé åºè¿åï¼å¹¶ä¸å¯è½åå«æ¤é®å¼å³ç³».
        /// </returns>
        public String Render(Object log)
        {
            // The string-valued interface is tested first, so a type implementing both dictionary
            // interfaces is rendered through this branch.
            if (log is IDictionary<String, String>)
            {
                IDictionary<String, String> dic = log as IDictionary<String, String>;
                if (dic == null)
                {
                    return null;
                }
                List<String> segments = new List<String>();
                foreach (KeyValuePair<String, String> keyValue in dic)
                {
                    // A null value becomes an empty string; with the defaults, entries a=1 and
                    // b=null give a=1|b=, in the dictionary's own enumeration order.
                    segments.Add(String.Format(this.Formatter, keyValue.Key, keyValue.Value == null ? "" : keyValue.Value.ToString()));
                }
                return String.Join(this.Split, segments.ToArray());
            }
            else if (log is IDictionary<String, Object>)
            {
                IDictionary<String, Object> dic = log as IDictionary<String, Object>;
                if (dic == null)
                {
                    return null;
                }
                List<String> segments = new List<String>();
                foreach (KeyValuePair<String, Object> keyValue in dic)
                {
                    // Non-null values use their own ToString, so a nested object shows whatever
                    // that returns.
                    segments.Add(String.Format(this.Formatter, keyValue.Key, keyValue.Value == null ? "" : keyValue.Value.ToString()));
                }
                return String.Join(this.Split, segments.ToArray());
            }
            else
            {
                return null;
            }
        }
    }
}
