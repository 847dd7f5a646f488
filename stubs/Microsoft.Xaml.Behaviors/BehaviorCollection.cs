/*
 * Stand-in for Microsoft.Xaml.Behaviors.Wpf's Microsoft.Xaml.Behaviors.BehaviorCollection (the
 * package is not served here). The behaviors of one element: a behavior added to it is attached to
 * the element, a removed one is detached.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly DependencyObject owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this.owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var behavior in e.OldItems?.Cast<Behavior>() ?? Enumerable.Empty<Behavior>())
            {
                behavior.Detach();
            }

            foreach (var behavior in e.NewItems?.Cast<Behavior>() ?? Enumerable.Empty<Behavior>())
            {
                behavior.Attach(owner);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection(owner);
        }
    }
}
