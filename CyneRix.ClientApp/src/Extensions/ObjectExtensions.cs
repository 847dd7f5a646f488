/*
 * Lets any Prism view model resolve a dependency from the application's Unity container.
 */
using Prism.Mvvm;
using Unity;

namespace CyneRix.ClientApp.Extensions;

public static class ObjectExtensions
{
    public static T GetDependency<T>(this BindableBase viewModel) => App.UnityContainer.Resolve<T>();
}
