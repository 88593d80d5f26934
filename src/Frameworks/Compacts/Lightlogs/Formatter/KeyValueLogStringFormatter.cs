/*
 * Base of the key/value formatters, holding the per-entry pattern and the separator between
 * entries.
 */
namespace ZenriTec.Frameworks.Compacts.LightLogs.Formatter
{
    public abstract class KeyValueLogStringFormatter
    {
        /// <summary>
        /// Used with String.Format, key as {0} and value as {1}; a placeholder index above 1 makes
        /// String.Format throw FormatException.
        /// </summary>
        static readonly string DEFAULT_FORMATTER = "{0}={1}";
        /// <summary>
        /// è½¬æ¢æQuerryæ ¼å¼çå­ç¬¦ä¸²
        /// </summary>
        public string Formatter { get; set; }

        static readonly string DEFAULT_SPLIT = "|";
        /// <summary>
        /// ä¸¤å¯¹å¼å¯¹è±¡çåéç¬¦ é»è®¤:|
        /// </summary>
        public string Split { get; set; }

        public KeyValueLogStringFormatter()
        {
            Formatter = DEFAULT_FORMATTER;
            Split = DEFAULT_SPLIT;
        }
    }
}
