/*
 * Makes a button's click open its context menu as a drop-down. The click handler is hooked up when
 * the behavior is attached and removed again on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace CyneRix.ClientApp.Xaml.Behaviors;

public class ButtonFlyoutBehavior : Microsoft.Xaml.Behaviors.Behavior<Button>
{
    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.Click += OnClick;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.Click -= OnClick;

        base.OnDetaching();
    }

    private void OnClick(object sender, RoutedEventArgs e)
    {
        if (sender is Button button)
        {
            // The menu is centred over the button. Its vertical offset is then bound to the menu's
            // own ActualHeight through the converter, with the button's height as the parameter,
            // so the offset is recomputed whenever the menu's size changes.
            button.ContextMenu.IsEnabled = true;
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.Placement = PlacementMode.Center;

            var heightBinding = new Binding("ActualHeight")
            {
                Source = button.ContextMenu,
                Converter = new Converters.HeightToOffsetConverter(),
                ConverterParameter = button.ActualHeight
            };

            button.ContextMenu.SetBinding(ContextMenu.VerticalOffsetProperty,
                heightBinding);

            button.ContextMenu.IsOpen = true;
        }
    }
}
