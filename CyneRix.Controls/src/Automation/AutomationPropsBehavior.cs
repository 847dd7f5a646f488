/*
 * Attached IsEnabled switch that keeps an element's automation name current on hover. Setting it
 * to true hooks MouseEnter, plus Selected for list box items, and setting it to false unhooks
 * them. On hover, the name comes from Tag, or for plain elements falls back to the existing
 * automation name. LiveRegionChanged is then raised so assistive tools re-read it.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyneRix.Controls.Automation;

public static class AutomationPropsBehavior
{
    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(AutomationPropsBehavior),
            new PropertyMetadata(false, OnIsEnabledChanged));

    public static bool GetIsEnabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsEnabledProperty);
    }

    public static void SetIsEnabled(DependencyObject obj, bool value)
    {
        obj.SetValue(IsEnabledProperty, value);
    }

    private static void OnIsEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        if (!(sender is FrameworkElement element))
            return;

        if ((bool)args.NewValue)
        {
            if (element is ListBoxItem listBoxItem)
                listBoxItem.Selected += OnListBoxItemSelected;
            // Removing the handler first keeps a repeated true from attaching the hover handler
            // twice.
            element.MouseEnter -= OnMouseEnter;
            element.MouseEnter += OnMouseEnter;
        }
        else
        {
            if (element is ListBoxItem listBoxItem)
                listBoxItem.Selected -= OnListBoxItemSelected;
            element.MouseEnter -= OnMouseEnter;
        }
    }

    private static void OnMouseEnter(object sender, MouseEventArgs e)
    {
        // List box items get their own rule, which leaves a selected item's name alone.
        if (sender is ListBoxItem)
            HandleListBoxItemMouseEnter(sender, e);
        else
            HandleElementMouseEnter(sender, e);
    }

    private static void HandleElementMouseEnter(object sender, MouseEventArgs e)
    {
        if (sender is FrameworkElement element)
        {
            string accName = null;

            // Only a string Tag counts; any other Tag type falls through to the existing
            // automation name.
            if (element.Tag is string str) accName = str;

            if (string.IsNullOrEmpty(accName))
                accName = AutomationProperties.GetName(element);

            if (!string.IsNullOrEmpty(accName))
            {
                AutomationProperties.SetName(element, accName);
                RefreshAutomation(element);
            }
        }
    }

    private static void RefreshAutomation(FrameworkElement element)
    {
        var peer = UIElementAutomationPeer.FromElement(element);
        // An element with no peer yet gets one created so the event can still be raised; peer
        // stays null if the element creates none.
        if (peer == null) peer = UIElementAutomationPeer.CreatePeerForElement(element);

        peer?.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
    }

    private static void OnListBoxItemSelected(object sender, RoutedEventArgs e)
    {
        var item = (ListBoxItem)sender;
        // Example: Tag "Updates" gives the name "Selected Updates", and a null Tag gives "Selected
        // ". No LiveRegionChanged is raised on this path.
        AutomationProperties.SetName(item, $"Selected {item.Tag}");
    }

    private static void HandleListBoxItemMouseEnter(object sender, MouseEventArgs e)
    {
        // Skipping selected items keeps hover from overwriting the "Selected" name; an unselected
        // item with a null Tag gets a null name.
        if (sender is ListBoxItem item && !item.IsSelected)
        {
            AutomationProperties.SetName(item, item.Tag?.ToString());
            RefreshAutomation(item);
        }
    }
}
