/*
 * Stand-in for Prism's Prism.Ioc.IContainerRegistry (the Prism package is not served here).
 * The registering side of the container that App.RegisterTypes fills: Register gives a new
 * instance per resolve, RegisterSingleton one shared instance, RegisterInstance a given object.
 */
namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterSingleton<T>();

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterInstance<TInterface>(TInterface instance);
    }
}
