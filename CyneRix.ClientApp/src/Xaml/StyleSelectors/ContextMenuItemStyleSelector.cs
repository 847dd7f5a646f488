/*
 * Chooses a style for each entry in a menu's item list. Menu items and separators each get their
 * own style, and any other item falls back to the default selection.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyneRix.ClientApp.Xaml.StyleSelectors;

public class ContextMenuItemStyleSelector : StyleSelector
{
    public Style ItemStyle
    {
        get;
        set;
    }

    public Style SeparatorStyle
    {
        get;
        set;
    }

    public override Style SelectStyle(object item,
        DependencyObject container)
    {
        return item switch
        {
            MenuItem => ItemStyle,
            Separator => SeparatorStyle,
            _ => base.SelectStyle(item, container)
        };
    }
}
