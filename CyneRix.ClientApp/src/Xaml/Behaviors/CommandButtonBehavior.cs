/*
 * Enables a command button only while the selected tab holds at least one selected application
 * that suits the button's command. The behavior listens to PropertyChanged on every application of
 * the selected tab, subscribing on attach and again whenever a non-null tab is set, and leaves the
 * previous tab's applications. Each IsSelected change and each new tab re-evaluates the button.
 */
namespace CyneRix.ClientApp.Xaml.Behaviors;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Microsoft.Xaml.Behaviors;
using CyneRix.ClientApp.Helper;
using CyneRix.ClientApp.Models;

public class CommandButtonBehavior : Behavior<Button>
{
    /// <summary>
    /// Chooses the filter in UpdateStatus: Install and Update use their predicates, and any other
    /// value counts every selected application.
    /// </summary>
    public CommandType CommandType
    {
        get;
        set;
    }

    /// <summary>
    /// This is a dependency property so the tab can be bound, and its change callback unsubscribes
    /// from the old tab and re-subscribes only when the new value is not null.
    /// </summary>
    public static readonly DependencyProperty SelectedTabProperty =
        DependencyProperty.Register(nameof(SelectedTab),
            typeof(TabViewModelBase),
            typeof(CommandButtonBehavior),
            new PropertyMetadata(OnSelectedTabChanged));

    public TabViewModelBase SelectedTab
    {
        get => (TabViewModelBase)GetValue(SelectedTabProperty);
        set => SetValue(SelectedTabProperty, value);
    }

    private static void OnSelectedTabChanged(DependencyObject sender,
        DependencyPropertyChangedEventArgs args)
    {
        if (args.OldValue is TabViewModelBase oldTab && sender is CommandButtonBehavior oldBehavior)
        {
            foreach (var app in oldTab.Apps)
            {
                app.PropertyChanged -= oldBehavior.OnSelectionChanged;
            }
        }

        if (args.NewValue is not null)
        {
            if (sender is CommandButtonBehavior behavior)
            {
                behavior.SubscribeToSelectionEvents();

                if (behavior.AssociatedObject is not null)
                {
                    behavior.UpdateStatus();
                }
            }
        }
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        SubscribeToSelectionEvents();
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        UnsubscribeToSelectionEvents();
    }

    private void SubscribeToSelectionEvents()
    {
        if (SelectedTab is null)
        {
            return;
        }

        // Removing the handlers before adding them keeps a single subscription per application
        // when this runs again for the same tab.
        UnsubscribeToSelectionEvents();

        foreach (var app in SelectedTab.Apps)
        {
            app.PropertyChanged += OnSelectionChanged;
        }
    }

    private void OnSelectionChanged(object? sender,
        PropertyChangedEventArgs e)
    {
        // Other property changes are ignored, so only selection toggles recompute the button
        // state.
        if (string.Equals(e.PropertyName, nameof(ApplicationViewModelBase.IsSelected)))
        {
            UpdateStatus();
        }
    }

    private void UnsubscribeToSelectionEvents()
    {
        if (SelectedTab is null)
        {
            return;
        }

        foreach (var app in SelectedTab.Apps)
        {
            app.PropertyChanged -= OnSelectionChanged;
        }
    }

    /// <summary>
    /// Example: with CommandType.Update and two selected apps, the button is enabled if at least
    /// one passes the update predicate and disabled if neither does.
    /// </summary>
    protected virtual void UpdateStatus()
    {
        var apps = SelectedTab.Apps
                        .Where(app => app.IsSelected);

        var predicate = CommandType switch
        {
            CommandType.Install => ApplicationPredicates.AppsToInstallPredicate,
            CommandType.Update => ApplicationPredicates.AppsToUpdatePredicate,
            _ => app => true
        };

        apps = apps.Where(app => predicate.Invoke(app));

        AssociatedObject.IsEnabled = apps.Any();
    }
}
