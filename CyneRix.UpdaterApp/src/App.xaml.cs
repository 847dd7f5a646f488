/*
 * Start of the updater: reads the command line into CommandArgs (bad arguments are logged and the
 * program exits with code 2), applies the theme and shows MainWindow, whose view model runs the
 * update as soon as the window has loaded. With --ui=False the update runs without the window, which
 * is shown only when the update fails, so its Retry and Quit can end the program.
 */
using System.Windows;
using CyneRix.Core.Services.Implementations;
using CyneRix.UpdaterApp.Services;
using CyneRix.UpdaterApp.ViewModels;
using CyneRix.UpdaterApp.Views;

namespace CyneRix.UpdaterApp
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var logger = new FileLogger();
            var errors = CommandArgs.Parse(e.Args);
            if (errors.Count > 0)
            {
                logger.LogError("Updater started with bad arguments: " + string.Join(" ", errors));
                Shutdown(2);
                return;
            }

            AppearanceHelper.ApplyTheme(CommandArgs.Theme);

            var viewModel = new MainWindowViewModel(new DownloadService(), logger);
            var window = new MainWindow { DataContext = viewModel };
            MainWindow = window;
            if (!CommandArgs.UI)
            {
                viewModel.Error.PropertyChanged += (sender, args) =>
                {
                    if (viewModel.Error.HasError)
                    {
                        window.Show();
                    }
                };
                viewModel.LoadCommand.Execute(null);
                return;
            }

            window.Loaded += (sender, args) => viewModel.LoadCommand.Execute(null);
            window.Show();
        }
    }
}
