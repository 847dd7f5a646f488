/*
 * Defines an attached property that stores a ResourceManager on any WPF element, so XAML can
 * attach one to a window. The value lives in that element's own dependency property store and is
 * read and written only through the two static accessors.
 */
using System.Resources;
using System.Windows;

namespace CyneRix.ClientApp.Localization;

/// <summary>
/// This class provides a way to access localized resources.
/// </summary>
/// <seealso cref="TranslationSource" />
public class Translation : DependencyObject
{
    /// <summary>
    /// Gets the Resource Manager of the window.
    /// </summary>
    /// <param name="dependencyObject">The dependency object.</param>
    /// <returns>The resource manager attached to the dependency object.</returns>
    public static ResourceManager GetResourceManager(DependencyObject dependencyObject)
    {
        // Returns null when no manager was ever set on this element, because the property is
        // registered without a default value.
        return (ResourceManager)dependencyObject.GetValue(ResourceManagerProperty);
    }

    /// <summary>
    /// Sets the Resource Manager of the window.
    /// </summary>
    /// <param name="dependencyObject">The dependency object.</param>
    /// <param name="value">The value.</param>
    public static void SetResourceManager(DependencyObject dependencyObject, ResourceManager value)
    {
        // Stores the manager as a local value on this element alone; child elements do not see it,
        // because the property is registered without inheritance.
        dependencyObject.SetValue(ResourceManagerProperty, value);
    }

    /// <summary>
    /// Resource Manager attached to the window.
    /// </summary>
    /// <value>The resource manager.</value>
    public static readonly DependencyProperty ResourceManagerProperty =
        DependencyProperty.RegisterAttached("ResourceManager", typeof(ResourceManager),
            typeof(Translation));
}
