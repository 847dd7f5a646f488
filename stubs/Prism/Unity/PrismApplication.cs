/*
 * Stand-in for Prism's Prism.Unity.PrismApplication (the Prism package is not served here).
 * A WPF Application that, on start-up, builds a Unity container, registers the event aggregator
 * and region manager, lets the application register its types, fills the module catalog,
 * initializes the WhenAvailable modules, creates the shell as MainWindow and then calls
 * OnInitialized, whose base implementation shows the shell.
 */
using System.Linq;
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Unity;

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        public IContainerProvider Container { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var container = new UnityContainerExtension(new UnityContainer());
            Container = container;
            container.RegisterInstance<IContainerProvider>(container);
            container.RegisterInstance<IContainerRegistry>(container);
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterSingleton<IRegionManager, RegionManager>();
            RegisterTypes(container);

            var moduleCatalog = new ModuleCatalog();
            ConfigureModuleCatalog(moduleCatalog);
            InitializeModules(container, moduleCatalog);

            var shell = CreateShell();
            if (shell != null)
            {
                MainWindow = shell;
            }

            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract Window CreateShell();

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        protected virtual void OnInitialized()
        {
            MainWindow?.Show();
        }

        private static void InitializeModules(UnityContainerExtension container, IModuleCatalog moduleCatalog)
        {
            var modules = moduleCatalog.Modules
                .Where(m => m.InitializationMode == InitializationMode.WhenAvailable)
                .Select(m => (IModule)container.Resolve(m.ModuleType))
                .ToList();

            modules.ForEach(m => m.RegisterTypes(container));
            modules.ForEach(m => m.OnInitialized(container));
        }
    }
}
