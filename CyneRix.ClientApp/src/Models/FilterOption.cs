/*
 * One option of a filter drop-down. IsActive notifies, because the filter popup toggles it while
 * it is shown; Clone gives the copy the popup keeps to undo unapplied changes.
 */
using System;
using Prism.Mvvm;

namespace CyneRix.ClientApp.Models;

public class FilterOption : BindableBase, ICloneable
{
    private bool? isActive;

    public FilterType Type { get; set; }

    public string Option { get; set; }

    public bool? IsActive
    {
        get => isActive;
        set => SetProperty(ref isActive, value);
    }

    public object Clone() => new FilterOption { Type = Type, Option = Option, IsActive = IsActive };
}
