/*
 * Integer bit-flag helpers used for level masks. Contain tests a subset, Eliminate clears bits,
 * Append sets bits, and ForeachEnum yields each value of an enum type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZenriTec.Frameworks.Compacts.Utilities
{
    /// <summary>
    /// 提供全局枚举类型相关的公共帮助方法。
    /// </summary>
    public static class EnumUtility
    {
        /// <summary>
        /// 检查<paramref name="singleValue"/>是否包含在<paramref name="compareValue"/>中。
        /// </summary>
        /// <param name="compareValue">基础值。</param>
        /// <param name="singleValue">比较值。</param>
        /// <returns>
        /// 如果<paramref name="singleValue"/>是<paramref name="compareValue"/>的子集则返回true，
        /// 否则返回false。
        /// 如果<paramref name="compareValue"/>和<paramref name="singleValue"/>都为0时返回true。
        /// </returns>
        public static bool Contain(int compareValue, int singleValue)
        {
            bool isFine = false;
            // True when every bit of singleValue is set in compareValue. With 5 and 4, 5&4=4, so
            // the result is true. With 5 and 2, 5&2=0, so it is false. A singleValue of 0 always
            // gives true.
            isFine = (compareValue & singleValue) == singleValue;
            return isFine;
        }

        public static int Eliminate(int originalValue, int inputValue)
        {
            int outputValue = originalValue;
            // Clears the given bits. For example, 7 and 2 give 5.
            outputValue &= ~inputValue;
            return outputValue;
        }

        /// <summary>
        /// 将一组标识位附加到指定的值上。
        /// </summary>
        /// <param name="originalValue">原始值。</param>
        /// <param name="inputValue">新增的值。</param>
        /// <returns>包含原有值和新增值的值。</returns>
        public static int Append(int originalValue, int inputValue)
        {
            int outputValue = originalValue;
            // Sets the given bits. For example, 5 and 2 give 7.
            outputValue |= inputValue;
            return outputValue;
        }

        /// <summary>
        /// 遍历所有指定的枚举值。
        /// </summary>
        /// <typeparam name="TEnum">枚举类型。</typeparam>
        /// <returns>枚举值。</returns>
        public static IEnumerable<TEnum> ForeachEnum<TEnum>() where TEnum : struct
        {
            var type = typeof(TEnum);
            // Each value comes in the order Enum.GetValues returns, including named combined
            // values.
            var enumValues = Enum.GetValues(type);
            foreach (var value in enumValues)
            {
                TEnum enumValue = (TEnum)value;
                yield return enumValue;
            }
        }
    }
}
