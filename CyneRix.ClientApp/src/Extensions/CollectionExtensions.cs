/*
 * Adds LINQ-style helpers: one wraps a sequence of change-notifying items in an
 * AutoNotifyCollection after a null check, and one runs an action on each item.
 */
using CyneRix.ClientApp.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CyneRix.ClientApp.Extensions;

public static class CollectionExtensions
{
    public static AutoNotifyCollection<T> ToAutoNotifyCollection<T>(this IEnumerable<T> source)
       where T : INotifyPropertyChanged
    {
        if(source is null)
        {
            throw new ArgumentNullException(nameof(source));
        }

        return new AutoNotifyCollection<T>(source);
    }

    /// <summary>
    /// Unlike the method above, nothing is checked here: a null sequence fails when the loop
    /// starts, and a null action fails on the first item.
    /// </summary>
    public static void ForAll<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach(var item in items)
        {
            action(item);
        }
    }
}
