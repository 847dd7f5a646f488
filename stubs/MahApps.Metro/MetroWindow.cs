/*
 * Stand-in for MahApps.Metro's MetroWindow (the MahApps.Metro package is not served here).
 * A plain WPF Window whose template shows the IconTemplate above the window's content; only the
 * members this project uses are written.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty IconTemplateProperty = DependencyProperty.Register(
            nameof(IconTemplate), typeof(DataTemplate), typeof(MetroWindow), new PropertyMetadata(null));

        public DataTemplate IconTemplate
        {
            get => (DataTemplate)GetValue(IconTemplateProperty);
            set => SetValue(IconTemplateProperty, value);
        }

        public MetroWindow()
        {
            var root = new FrameworkElementFactory(typeof(Border));
            root.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));

            var dock = new FrameworkElementFactory(typeof(DockPanel));

            var icon = new FrameworkElementFactory(typeof(ContentPresenter));
            icon.SetValue(DockPanel.DockProperty, Dock.Top);
            icon.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);
            icon.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(IconProperty));
            icon.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(IconTemplateProperty));

            var adorner = new FrameworkElementFactory(typeof(AdornerDecorator));
            adorner.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            dock.AppendChild(icon);
            dock.AppendChild(adorner);
            root.AppendChild(dock);

            Template = new ControlTemplate(typeof(MetroWindow)) { VisualTree = root };
        }
    }
}
