/*
 * Sorting helpers that accept a Comparison delegate. The Sort overloads sort any
 * non-generic-IList-compatible list in place through ArrayList.Adapter, and OrderBy returns a
 * LINQ-ordered sequence. Each goes through ComparisonComparer, which exposes the delegate as both
 * a generic and a non-generic comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Quicker.Public.Extensions
{
    internal static class SortExtensions
    {
        public static void Sort<T>(this IList<T> list, Comparison<T> comparison)
        {
            // The adapter wraps the list without copying it, so the sort rearranges the caller's
            // list. The cast throws InvalidCastException if the list does not also implement
            // non-generic IList. ArrayList.Sort is not stable, so equal elements can change order.
            var array = ArrayList.Adapter((IList)list);
            array.Sort(new ComparisonComparer<T>(comparison));
        }

        public static void Sort<T>(this IList<T> list) where T : IComparable<T>
        {
            // Uses the element's own CompareTo; a null element on the left side throws
            // NullReferenceException.
            var comparison = new Comparison<T>((l, r) => l.CompareTo(r));
            list.Sort(comparison);
        }

        /// <summary>
        /// 根据指定的方法，支持复杂集合进行升序排序
        /// </summary>
        public static IEnumerable<T> OrderBy<T>(this IEnumerable<T> list, Comparison<T> comparison)
        {
            // LINQ OrderBy is stable and deferred, so the comparison runs only when the result is
            // enumerated.
            return list.OrderBy(t => t, new ComparisonComparer<T>(comparison));
        }
    }
    internal class ComparisonComparer<T> : IComparer<T>, IComparer
    {
        private readonly Comparison<T> _comparison;

        public ComparisonComparer(Comparison<T> comparison)
        {
            this._comparison = comparison;
        }

        public int Compare(T x, T y)
        {
            return this._comparison(x, y);
        }

        public int Compare(object o1, object o2)
        {
            // Each argument is cast to T, so values of any other type throw InvalidCastException.
            return this._comparison((T)o1, (T)o2);
        }
    }
}
