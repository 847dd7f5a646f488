/*
 * Stand-in for Prism's Prism.Mvvm.ViewModelLocator (the Prism package is not served here; the
 * file sits outside Mvvm/ because that folder holds BindableBase). Setting AutoWireViewModel to
 * true on a view finds its view model by name - the namespace segment ".Views." becomes
 * ".ViewModels." and "Model" is added to a name ending in "View" ("ViewModel" otherwise) - resolves
 * it from the application's container and makes it the view's DataContext. The XAML parser sets
 * the property inside InitializeComponent, so the DataContext is there when that call returns.
 */
using System;
using System.Windows;
using Prism.Unity;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
            "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireViewModelChanged));

        public static bool GetAutoWireViewModel(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoWireViewModelProperty, value);
        }

        private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue || d is not FrameworkElement view)
            {
                return;
            }

            var viewType = view.GetType();
            var viewModelName = viewType.FullName.Replace(".Views.", ".ViewModels.")
                + (viewType.Name.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel");
            var viewModelType = viewType.Assembly.GetType(viewModelName)
                ?? throw new InvalidOperationException($"No view model '{viewModelName}' found for view '{viewType.FullName}'.");

            view.DataContext = ((PrismApplication)Application.Current).Container.Resolve(viewModelType);
        }
    }
}
