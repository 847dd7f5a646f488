/*
 * Bindable state for one category entry: its name, app count, normal and selected brush strings,
 * icon style, and the filter key used to match apps.
 */
using Prism.Mvvm;
using System.Windows;

namespace CyneRix.ClientApp.ViewModels.TabViewModels;

public class CategoryModel : BindableBase
{
    /// <summary>
    /// IsDefault and Filter are plain auto-properties, so changing them later raises no change
    /// notification.
    /// </summary>
    public bool IsDefault { get; set; } = false;

    private string name;
    public string Name
    {
        get => name;
        set => SetProperty(ref name, value);
    }

    private int totalApps;
    public int TotalApps
    {
        get => totalApps;
        set => SetProperty(ref totalApps, value);
    }

    private string brush;
    public string Brush
    {
        get => brush;
        set => SetProperty(ref brush, value);
    }

    private string selectedBrush;
    public string SelectedBrush
    {
        get => selectedBrush;
        set => SetProperty(ref selectedBrush, value);
    }

    private Style icon;
    public Style Icon
    {
        get => icon;
        set => SetProperty(ref icon, value);
    }

    public string Filter { get; set; }
}
