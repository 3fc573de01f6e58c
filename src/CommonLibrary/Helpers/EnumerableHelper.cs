/*
 * Treats a null sequence like an empty one. Any stops at the first element, so at most one item is
 * enumerated.
 */
using System.Collections.Generic;
using System.Linq;

namespace Fenlalio.CommonLibrary.Helpers
{
    public static class EnumerableHelper
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }
    }
}
