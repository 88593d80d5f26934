/*
 * Turns exceptions and values into single strings for log lines. FormatException and
 * FormatExceptionStack walk the InnerException chain recursively, one line per exception.
 * FormatFullException collects type, message, source and the chained stack traces into a
 * dictionary. FormatDictory then flattens that dictionary into one line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenriTec.Frameworks.Compacts.LightLogs
{
    /// <summary>
    /// 提供一些常用的日志记录扩展方法。
    /// </summary>
    public static class LogExtension
    {
        /// <summary>
        /// 格式化异常的基础信息。
        /// </summary>
        /// <param name="exception">异常。</param>
        /// <returns>异常类型和异常信息。</returns>
        public static string FormatException(Exception exception)
        {
            // A null exception yields an empty string, so callers can test for empty output
            // instead of null.
            if (exception == null)
            {
                return "";
            }
            else
            {
                string logException = string.Format("{0}:{1}", exception.GetType().Name, exception.Message);
                if (exception.InnerException != null)
                {
                    // Recurses down the inner chain. For example, an outer exception of type A
                    // with message "x" wrapping B with message "y" gives "A:x", then a line break,
                    // then "->B:y".
                    logException = logException + "\r\n->" + FormatException(exception.InnerException);
                }
                return logException;
            }
        }

        /// <summary>
        /// 格式化异常以及异常的堆栈信息。
        /// </summary>
        /// <param name="exception">异常。</param>
        /// <returns>异常类型、异常信息和堆栈信息。</returns>
        public static string FormatExceptionStack(Exception exception)
        {
            if (exception == null)
            {
                return "";
            }
            else
            {
                // An exception that was never thrown has a null StackTrace, which string.Format
                // renders as empty, leaving a trailing colon.
                string logException = string.Format("{0}:{1}:{2}", exception.GetType().Name, exception.Message, exception.StackTrace);
                if (exception.InnerException != null)
                {
                    logException = logException + "\r\n->" + FormatExceptionStack(exception.InnerException);
                }
                return logException;
            }
        }


        /// <summary>
        /// Produces one line such as "type=A|msg=x|source=...|stack=...". Line breaks inside values
        /// become spaces through FormatDictory.
        /// </summary>
        public static string FormatFullException(Exception exception)
        {
            if(exception==null)
            {
                return "";
            }else
            {
                var dictionary = new Dictionary<string, string>();
                dictionary["type"] = exception.GetType().Name;
                dictionary["msg"] = exception.Message;
                dictionary["source"] = exception.Source;
                dictionary["stack"] = FormatExceptionStackSimple(exception);
                return FormatDictory(dictionary);
            }
        }

        private static string FormatExceptionStackSimple(Exception exception)
        {
            if (exception == null)
            {
                return "";
            }
            else
            {
                string logException = exception.StackTrace;
                if (exception.InnerException != null)
                {
                    // The "->" separator is added only when the outer trace is non-empty, so a
                    // never-thrown outer exception does not produce a leading arrow.
                    string condiction = string.IsNullOrEmpty(logException) ? "" : "\r\n->";
                    logException = logException + condiction + FormatExceptionStackSimple(exception.InnerException);
                }
                return logException;
            }
        }

        public static string FormatDictory<TValue>(Dictionary<string,TValue> data)
        {
            List<string> values = new List<string>();
            foreach (var item in data)
            {
                // Null or DBNull values become empty, giving entries such as "source=".
                values.Add(item.Key + "=" + CleanNewLine(ObjToString(item.Value)));
            }
            return string.Join("|", values.ToArray());
        }

        public static string ObjToString(object obj)
        {
            return ObjToString(obj, "");
        }

        public static string ObjToString(object obj, string defaultString)
        {
            // DBNull is handled like null, so database nulls print the default string instead of
            // DBNull's text.
            if (obj == null || obj is DBNull)
            {
                return defaultString;
            }
            else
                return obj.ToString();
        }


        public static string CleanNewLine(string str)
        {
            if(!string.IsNullOrEmpty(str))
            {
                // "\r\n" is replaced first so that one CRLF becomes one space, not two.
                str = str.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
            }
            return str;
        }
    }
}
