/*
 * Emptiness test that treats a null sequence as having no elements.
 */
using System.Collections.Generic;
using System.Linq;

namespace Minotor.Boundary.Utils
{
    public static class CollectionUtils
    {
        public static bool HasAny<T>(this IEnumerable<T> source) => source != null && source.Any();
    }
}
