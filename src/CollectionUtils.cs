/*
 * Extension helpers that return the item whose selected key is smallest or largest, found in one
 * linear pass with CompareTo; an empty sequence makes First throw InvalidOperationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class CollectionUtils
{
    public static T MinBy<T, TBy>(this IEnumerable<T> items, Func<T, TBy> selector) where TBy : IComparable {
        T selection = items.First();
        TBy minBy = selector(selection);

        foreach (T item in items) {
            TBy by = selector(item);
            // Strict less-than keeps the earliest of tied items, and the first item, met again at
            // the start of the loop, compares equal to itself and changes nothing.
            if (by.CompareTo(minBy) < 0) {
                selection = item;
                minBy = by;
            }
        }

        return selection;
    }

    public static T MaxBy<T, TBy>(this IEnumerable<T> items, Func<T, TBy> selector) where TBy : IComparable {
        T selection = items.First();
        TBy maxBy = selector(selection);

        foreach (T item in items) {
            TBy by = selector(item);
            if (by.CompareTo(maxBy) > 0) {
                selection = item;
                maxBy = by;
            }
        }

        return selection;
    }
}
