/*
 * One entry of a navigation menu: the view it opens, its position, icon resource key and
 * caption. DisplayName notifies, because it is replaced after a language change.
 */
using System;
using Prism.Mvvm;

namespace CyneRix.ClientApp.Models;

public class NavigationItem : BindableBase
{
    private string displayName;

    public Type View { get; set; }

    public int Index { get; set; }

    public string Icon { get; set; }

    public string DisplayName
    {
        get => displayName;
        set => SetProperty(ref displayName, value);
    }
}
