using System;
using System.Collections.Generic;

namespace se.combined.webhelp.utilities.extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Keeps the first object per key, in the original order.
        /// </summary>
        public static IEnumerable<T> DistinctObjects<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();
            foreach (var item in source)
            {
                if (seenKeys.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }
    }
}
