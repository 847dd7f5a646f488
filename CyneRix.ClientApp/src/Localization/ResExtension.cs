/*
 * Lets XAML show a translated text as a one-way binding to TranslationSource.Instance instead of a
 * fixed string. ProvideValue looks for the ResourceManager attached through
 * Translation.ResourceManagerProperty, first on the target element, then on the XAML root object,
 * then on a templated parent. It joins that manager's BaseName and StringName into an indexer
 * path. GetResourceManager also registers each manager it finds with TranslationSource, so
 * resource files attached only in XAML can still be resolved.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xaml;

namespace CyneRix.ClientApp.Localization
{
    [MarkupExtensionReturnType(typeof(object))]
    public class ResExtension : MarkupExtension
    {
        /// <summary>
        /// Inits the markup extension with the path 
        /// inside the resources.
        /// </summary>
        /// <param name="stringName">The resource path.</param>
        public ResExtension(string stringName)
        {
            this.StringName = stringName;
        }

        /// <summary>
        /// Extracts the registered <see cref="ResourceManager"/> from the
        /// <paramref name="control"/>, if any.
        /// </summary>
        /// <param name="control">
        /// The control to extract the <c>ResourceManager</c> from which is attached
        /// to the <see cref="Translation.ResourceManagerProperty"/>.
        /// </param>
        /// <returns>
        /// The <see cref="ResourceManager"/> as it was registered using
        /// XAML or <see langword="null"/> in case no manager was registered.
        /// </returns>
        private ResourceManager? GetResourceManager(object control)
        {
            if (control is DependencyObject dependencyObject)
            {
                // ReadLocalValue sees only a value set directly on this object, not an inherited
                // or styled one, which is why ProvideValue goes on to the root object and the
                // templated parent.
                object value = dependencyObject.ReadLocalValue(Translation.ResourceManagerProperty);
                if (value != DependencyProperty.UnsetValue
                    && value is ResourceManager resourceManager)
                {
                    // Registering here as a side effect lets the indexer serve keys from this
                    // manager even when LocalizationService did not register it.
                    TranslationSource.Instance.AddResourceManager(resourceManager);
                    return resourceManager;
                }
            }

            return null;
        }

        /// <summary>
        /// The resource path inside the resources file.
        /// </summary>
        public string StringName { get; }

        /// <summary>
        /// Returns the translated string inside the resource file.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns>The value from the binding.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            object? target = (serviceProvider as IProvideValueTarget)?.TargetObject;

            // Skip SharedResourceDictionary
            if (target?.GetType().Name == "SharedDp")
            {
                return target;
            }

            // Try extracting the ResourceManager from the attached property onto the control.
            string baseName = this.GetResourceManager(target)?.BaseName
                                ?? string.Empty;

            if (string.IsNullOrEmpty(baseName))
            {
                // Only when the target carries no manager of its own is the root object of the
                // XAML being loaded tried.
                var rootObject = (serviceProvider as IRootObjectProvider)?.RootObject;
                baseName = this.GetResourceManager(rootObject)?.BaseName
                           ?? string.Empty;
            }

            if (string.IsNullOrEmpty(baseName)
                && target is FrameworkElement frameworkElement)
            {
                // Template, try the TemplatedParent
                baseName = this.GetResourceManager(frameworkElement.TemplatedParent)?.BaseName
                           ?? string.Empty;
            }

            // With a BaseName of Res.Common and a StringName of Ok, the path becomes
            // [Res.Common.Ok]. When no manager was found anywhere, baseName stays empty and the
            // path becomes [.Ok].
            var binding = new Binding
            {
                Mode = BindingMode.OneWay,

                // you need to put the path in brackets
                // if part of the path is a 'path within the path'
                // like this: path="[ApplicationsView.OpenConfigFile]"
                Path = new PropertyPath($"[{baseName}.{StringName}]"),

                Source = TranslationSource.Instance,

                // this will show the key value
                // if it cannot find the resource
                FallbackValue = StringName
            };

            // Binding.ProvideValue returns a BindingExpression when the target is a dependency
            // property. Otherwise, for example inside a template or a setter, it returns the
            // Binding itself so WPF can apply it later.
            return binding.ProvideValue(serviceProvider);
        }
    }
}
