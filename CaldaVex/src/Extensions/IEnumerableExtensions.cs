/*
 * These are null-or-empty tests written as extensions, which can be called on a null reference.
 */
using System.Collections.Generic;
using System.Linq;

namespace CaldaVex.Extensions
{
    public static class IEnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }

    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
