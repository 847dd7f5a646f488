/*
 * Observable collection that also reports a change of any item's property, as a Replace of that
 * item with itself, so listeners of CollectionChanged (selection counts, commands) update when a
 * row is ticked. Items are watched from the moment they are added until they are removed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace CyneRix.ClientApp.Common;

public class AutoNotifyCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
{
    public AutoNotifyCollection()
    {
    }

    public AutoNotifyCollection(IEnumerable<T> items) : base(items)
    {
        foreach (var item in this)
        {
            Watch(item);
        }
    }

    protected override void InsertItem(int index, T item)
    {
        Watch(item);
        base.InsertItem(index, item);
    }

    protected override void SetItem(int index, T item)
    {
        Unwatch(this[index]);
        Watch(item);
        base.SetItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
        Unwatch(this[index]);
        base.RemoveItem(index);
    }

    protected override void ClearItems()
    {
        foreach (var item in this)
        {
            Unwatch(item);
        }

        base.ClearItems();
    }

    private void Watch(T item)
    {
        if (item != null)
        {
            item.PropertyChanged += OnItemPropertyChanged;
        }
    }

    private void Unwatch(T item)
    {
        if (item != null)
        {
            item.PropertyChanged -= OnItemPropertyChanged;
        }
    }

    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        int index = IndexOf((T)sender);
        if (index >= 0)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, index));
        }
    }
}
