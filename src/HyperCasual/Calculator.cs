/*
 * Compares two values with a stored comparison operator, and writes an operator as a mark such as
 * "<=" or as the short word used in achievement keys such as "LE".
 */
using System;

namespace HyperCasual
{
    public static class Calculator
    {
        /// <summary>
        /// Comparison operators, read as left op right.
        /// </summary>
        public enum CompareOperation
        {
            LessThan,
            LessThanOrEqualTo,
            GreaterThan,
            GreaterThanOrEqualTo
        }

        /// <summary>
        /// Whether left op right holds, for ints, floats, TimeSpans and other comparable values.
        /// </summary>
        public static bool Calculate<T>(T left, CompareOperation op, T right) where T : IComparable<T>
        {
            var result = left.CompareTo(right);
            switch (op)
            {
                case CompareOperation.LessThan:
                    return result < 0;
                case CompareOperation.LessThanOrEqualTo:
                    return result <= 0;
                case CompareOperation.GreaterThan:
                    return result > 0;
                default:
                    return result >= 0;
            }
        }

        public static string ToMarkString(CompareOperation op)
        {
            return new[] { "<", "<=", ">", ">=" }[(int)op];
        }

        public static string ToShortString(CompareOperation op)
        {
            return new[] { "LT", "LE", "GT", "GE" }[(int)op];
        }
    }
}
