// Stand-in for Xamarin.Forms (not served): the Xamarin.Forms.Internals members the DevExpress data form calls.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Internals
{
    public static partial class EnumerableExtensions
    {
        public static int IndexOf<T>(this IEnumerable<T> enumerable, T item)
        {
            return enumerable.IndexOf(x => EqualityComparer<T>.Default.Equals(x, item));
        }

        public static int IndexOf<T>(this IEnumerable<T> enumerable, Func<T, bool> predicate)
        {
            int i = 0;
            foreach (T element in enumerable)
            {
                if (predicate(element))
                    return i;
                i++;
            }
            return -1;
        }
    }
}
