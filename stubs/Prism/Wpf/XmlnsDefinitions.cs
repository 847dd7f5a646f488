/*
 * Stand-in for the XAML namespace mapping of Prism.Wpf / Prism.Unity (the Prism package is not
 * served here): xmlns:prism="http://prismlibrary.com/" reaches PrismApplication,
 * ViewModelLocator and RegionManager.
 */
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
