// Stand-in for LinqTools, the LINQ-to-objects replacement the game imports instead of System.Linq.
// Every member forwards to System.Linq.Enumerable; only the methods src/ calls in files importing LinqTools.
using System;
using System.Collections;
using System.Collections.Generic;
using L = System.Linq.Enumerable;

namespace LinqTools
{
    public static class Enumerable
    {
        public static IEnumerable<T> Empty<T>() => L.Empty<T>();
        public static IEnumerable<int> Range(int start, int count) => L.Range(start, count);
        public static IEnumerable<T> Repeat<T>(T element, int count) => L.Repeat(element, count);

        public static TAcc Aggregate<T, TAcc>(this IEnumerable<T> source, TAcc seed, Func<TAcc, T, TAcc> func) => L.Aggregate(source, seed, func);
        public static bool All<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.All(source, predicate);
        public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.Any(source, predicate);
        public static IEnumerable<T> Cast<T>(this IEnumerable source) => L.Cast<T>(source);
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> first, IEnumerable<T> second) => L.Concat(first, second);
        public static bool Contains<T>(this IEnumerable<T> source, T value) => L.Contains(source, value);
        public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.Count(source, predicate);
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source) => L.Distinct(source);
        public static T First<T>(this IEnumerable<T> source) => L.First(source);
        public static T First<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.First(source, predicate);
        public static T FirstOrDefault<T>(this IEnumerable<T> source) => L.FirstOrDefault(source);
        public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.FirstOrDefault(source, predicate);
        public static IEnumerable<System.Linq.IGrouping<TKey, T>> GroupBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) => L.GroupBy(source, keySelector);
        public static T Last<T>(this IEnumerable<T> source) => L.Last(source);
        public static T LastOrDefault<T>(this IEnumerable<T> source) => L.LastOrDefault(source);
        public static T LastOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.LastOrDefault(source, predicate);
        public static int Max<T>(this IEnumerable<T> source, Func<T, int> selector) => L.Max(source, selector);
        public static System.Linq.IOrderedEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) => L.OrderBy(source, keySelector);
        public static IEnumerable<TResult> Select<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector) => L.Select(source, selector);
        public static IEnumerable<TResult> SelectMany<T, TResult>(this IEnumerable<T> source, Func<T, IEnumerable<TResult>> selector) => L.SelectMany(source, selector);
        public static IEnumerable<T> Skip<T>(this IEnumerable<T> source, int count) => L.Skip(source, count);
        public static IEnumerable<T> Take<T>(this IEnumerable<T> source, int count) => L.Take(source, count);
        public static T[] ToArray<T>(this IEnumerable<T> source) => L.ToArray(source);
        public static Dictionary<TKey, TValue> ToDictionary<T, TKey, TValue>(this IEnumerable<T> source, Func<T, TKey> keySelector, Func<T, TValue> valueSelector) => L.ToDictionary(source, keySelector, valueSelector);
        public static List<T> ToList<T>(this IEnumerable<T> source) => L.ToList(source);
        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate) => L.Where(source, predicate);
        public static IEnumerable<TResult> Zip<TFirst, TSecond, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> resultSelector) => L.Zip(first, second, resultSelector);
    }
}
