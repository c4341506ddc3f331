using System;
using UniRx;

public static class WrapValueToClassExtensions
{
    /// <summary>
    /// Boxes each value in a one-item Tuple, so value types can pass through code that needs a
    /// reference type.
    /// </summary>
    public static IObservable<Tuple<T>> WrapValueToClass<T>(this IObservable<T> source)
    {
        return source.Select(x => Tuple.Create(x));
    }
}
