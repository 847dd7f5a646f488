/*
 * Gives each group header of a grouped application list its own style, based on the group's name:
 * up to date, outdated or ignored. Any item that is not a group, or a group with an unknown name,
 * falls back to the default selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace CyneRix.ClientApp.Xaml.StyleSelectors;

public class GroupApplicationStyleSelector : StyleSelector
{
    public Style UpToDateAppStyle
    {
        get;
        set;
    }

    public Style OutdatedAppStyle
    {
        get;
        set;
    }

    public Style IgnoredAppStyle
    {
        get;
        set;
    }

    public override Style SelectStyle(object item,
        DependencyObject container)
    {
        if (item is CollectionViewGroup group)
        {
            // The name is upper-cased before matching, so a group named "Ignored" still maps to
            // IgnoredAppStyle.
            return group.Name.ToString().ToUpper() switch
            {
                "OUT_DATED" => OutdatedAppStyle,
                "UP_TO_DATE" => UpToDateAppStyle,
                "IGNORED" => IgnoredAppStyle,
                _ => base.SelectStyle(item, container)
            };
        }

        return base.SelectStyle(item, container);
    }
}
