using System.Collections.Generic;
using System.Linq;

public static class SafeEnumerable
{
    /// <summary>
    /// The sequence itself, or an empty one when it is null, so unset inspector arrays can be
    /// enumerated.
    /// </summary>
    public static IEnumerable<T> AsSafeEnumerable<T>(this IEnumerable<T> source)
    {
        return source ?? Enumerable.Empty<T>();
    }
}
