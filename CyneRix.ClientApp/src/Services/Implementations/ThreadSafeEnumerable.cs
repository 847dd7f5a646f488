/*
 * Read-only sequence over a snapshot array: enumerating it is safe while the source collection
 * keeps changing on other threads.
 */
using System.Collections;
using System.Collections.Generic;

namespace CyneRix.ClientApp.Services.Implementations;

public class ThreadSafeEnumerable<T> : IEnumerable<T>
{
    private readonly T[] items;

    public ThreadSafeEnumerable(T[] items)
    {
        this.items = items;
    }

    public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
