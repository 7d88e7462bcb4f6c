/*
 * Searches sequences by predicate or by Equals, skipping null elements so neither is called on
 * null; a miss returns default(T) or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pritarix.Standard.ExtensionsUtils
{
  public static  class SearchExtension
    {
        public static T Find<T>(this IEnumerable<T> enumerable, Func<T, bool> predicate)
        {
            foreach (T obj in enumerable)
            {
                if (obj != null && predicate(obj))
                {
                    return obj;
                }
            }
            // An empty sequence also lands here, so for value types a matching default value, such
            // as 0 for int, looks the same as no match.
            return default(T);
        }


        public static bool IsObjectExit<T>(IEnumerable<T> list, T item)
        {
            return list.Any(x => x != null && x.Equals(item));
        }

        public static T GetObject<T>(IEnumerable<T> list, T item)
        {
            return list.FirstOrDefault(x => x != null && x.Equals(item));
        }
    }
}
