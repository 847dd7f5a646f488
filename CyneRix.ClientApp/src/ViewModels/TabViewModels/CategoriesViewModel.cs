/*
 * Builds the category list shown beside the app catalog. Apps are grouped by their Category,
 * counted and sorted by name, and a synthetic "All Applications" entry is put in front. Each entry
 * then gets a palette colour for the active theme and an icon style looked up in the application
 * resources. InitializeCategories replaces the whole collection on every call and resets the
 * selection to the first entry.
 */
using CyneRix.ClientApp.Common;
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.ClientApp.ViewModels.ApplicationViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace CyneRix.ClientApp.ViewModels.TabViewModels;

public class CategoriesViewModel : BaseViewModel
{
    /// <summary>
    /// Per-theme colours, keyed by the theme name returned from IThemesManager; any other theme
    /// name makes the lookup throw. Entry 0 is the neutral colour with its own selected foreground,
    /// and every other entry has null, so its selected brush falls back to the accent.
    /// </summary>
    private readonly Dictionary<string, List<(string accent, string foreground)>> palette = new()
    {
        ["Light"] = new List<(string, string)>(14)
        {
            ("#547181", "#000000"),
            ("#76D4D1", null),
            ("#00D7FF", null),
            ("#FFC400", null),
            ("#1AC938", null),
            ("#F14CC1", null),
            ("#E04247", null),
            ("#029E73", null),
            ("#6B727A", null),
            ("#E59ACD", null),
            ("#D98DBF", null),
            ("#8B2BE2", null),
            ("#CBB42C", null),
            ("#023EFF", null)
        },
        ["Dark"] = new List<(string, string)>(14)
        {
            ("#ABADCF", "#FFFFFF"),
            ("#76D4D1", null),
            ("#00D7FF", null),
            ("#FFC400", null),
            ("#1AC938", null),
            ("#F14CC1", null),
            ("#E04247", null),
            ("#029E73", null),
            ("#858D97", null),
            ("#FBAFE4", null),
            ("#FF7C00", null),
            ("#8B2BE2", null),
            ("#ECE133", null),
            ("#023EFF", null)
        }
    };

    /// <summary>
    /// Maps category names to resource key prefixes; its count of 14 also sets the bound of the
    /// colour cycle in InitializeCategories.
    /// </summary>
    private readonly Dictionary<string, string> knownCategories = new()
    {
        ["All Applications"] = "AllApplications",
        ["Gaming"] = "Gaming",
        ["Multimedia"] = "Multimedia",
        ["Security"] = "Security",
        ["Development & Programming"] = "Development",
        ["Web Browsers"] = "WebBrowsers",
        ["File Management & Backup"] = "FileManagement",
        ["Imaging & Graphics"] = "Imaging",
        ["Messaging & Communication"] = "Messaging",
        ["Networking & Online"] = "Networking",
        ["Productivity & Office"] = "Productivity",
        ["System Customization & Tweaking"] = "Customization",
        ["Utilities & System Tools"] = "Utilities",
        ["Other"] = "Other"
    };

    private CategoryModel selectedCategory;
    public CategoryModel SelectedCategory
    {
        get => selectedCategory;
        set => SetProperty(ref selectedCategory, value);
    }

    private AutoNotifyCollection<CategoryModel> categories = new();
    public AutoNotifyCollection<CategoryModel> Categories
    {
        get => categories;
        set => SetProperty(ref categories, value);
    }

    public void InitializeCategories(IEnumerable<LibraryApplicationViewModel> apps)
    {
        var theme = this.GetDependency<IThemesManager>().GetActiveTheme();

        // Makes one entry per distinct Category value, with Filter equal to the name, ordered by
        // the default string comparison.
        var groupedCategories = apps
            .GroupBy(app => app.Category)
            .Select(group => new CategoryModel
            {
                Name = group.Key,
                TotalApps = group.Count(),
                Filter = group.Key
            })
            .OrderBy(c => c.Name)
            .ToList();

        // The default entry comes first, so it receives palette index 0 and is the one selected at
        // the end; its Filter is "All Apps", not its Name.
        AutoNotifyCollection<CategoryModel> allCategories =
        [
            new CategoryModel
            {
                Name = "All Applications",
                TotalApps = apps.Count(),
                Filter = "All Apps",
                IsDefault = true
            },
            .. groupedCategories
        ];

        Categories = allCategories;

        int index = 0;
        // With 14 known categories this is 13, the last palette index.
        var lastColorIndex = knownCategories.Count - 1;

        foreach (var category in Categories)
        {
            var (brush, selectedBrush) = GetBrushes(index, theme);
            category.Brush = brush;
            category.SelectedBrush = selectedBrush;
            category.Icon = TryGetCategoryIcon(category.Name);

            // The index runs 0, 1, …, 13 and then wraps to 1, never 0, so the 15th entry reuses
            // colour 1 and only the first entry gets the neutral colour.
            index = index < lastColorIndex ? index + 1 : 1; // Restart color if the categories count is higher than the colors
        }

        SelectedCategory = Categories.FirstOrDefault();
    }

    private (string Brush, string SelectedBrush) GetBrushes(int index, string theme)
    {
        // A null foreground makes the selected state reuse the accent, e.g. index 3 yields
        // ("#FFC400", "#FFC400").
        var (brush, foreground) = palette[theme][index];
        return (brush, foreground ?? brush);
    }

    private Style TryGetCategoryIcon(string category)
    {
        try
        {
            // Names must match exactly, e.g. "Development & Programming" gives the resource
            // "DevelopmentCategory"; unknown names and missing resources fall back to
            // "PlaceholderCategory".
            if (knownCategories.TryGetValue(category, out string formattedCategory))
            {
                var style = Application.Current.TryFindResource($"{formattedCategory}Category");
                if (style is not null)
                {
                    return (Style)style;
                }
            }

            return (Style)Application.Current.TryFindResource("PlaceholderCategory");
        }
        catch
        {
            // Any exception during the lookup or the cast ends in the same placeholder style.
            return (Style)Application.Current.TryFindResource("PlaceholderCategory");
        }
    }
}
