/*
 * Stand-in for Microsoft.Xaml.Behaviors.Wpf's Microsoft.Xaml.Behaviors.Behavior (the package is
 * not served here). A behavior is attached to one element through Interaction.Behaviors. It is a
 * Freezable so that, inside the attached collection, it takes the element's DataContext and its
 * own dependency properties can be bound in XAML.
 */
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior : Freezable
    {
        internal abstract void Attach(DependencyObject dependencyObject);

        internal abstract void Detach();

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }
}
