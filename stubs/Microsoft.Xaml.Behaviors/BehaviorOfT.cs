/*
 * Stand-in for Microsoft.Xaml.Behaviors.Wpf's Microsoft.Xaml.Behaviors.Behavior<T> (the package is
 * not served here). Gives derived behaviors the element they are attached to as AssociatedObject
 * and calls OnAttached after attaching and OnDetaching before detaching.
 */
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        internal override void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        internal override void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }
    }
}
