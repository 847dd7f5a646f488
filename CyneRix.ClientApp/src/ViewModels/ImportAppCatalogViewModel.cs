/*
 * Backs the import dialog of an app catalog file. It is the template editor working on a new,
 * not yet stored import template built from the file: the catalog's apps are matched with the
 * "App Library" and shown as ImportApplicationViewModel rows, with the editor's filters, search,
 * selection and Install (restore point, InstallerPipeline, progress per row). Import asks first,
 * then hands the template back through ImportArgs.OnImported with every visible row the user did
 * not clear, so apps that are installed or not available here are kept for later, and closes.
 */
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.ClientApp.ViewModels.ApplicationViewModels;
using CyneRix.Core.Models;
using CyneRix.Core.Settings;
using Prism.Commands;
using System.IO;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels;

public class ImportAppCatalogViewModel : EditAppCatalogTemplateViewModel
{
    private const int InitRevision = 1;
    private readonly ImportArgs importArgs;
    private ICommand importCommand;

    /// <summary>
    /// The editor gets no transfer service: it only needs one to export, and this template is an
    /// import.
    /// </summary>
    public ImportAppCatalogViewModel(ImportArgs importArgs, IApplicationManager applicationManager,
        IRegistryManager registryManager, IInstallerPipeline installerPipeline, ISettingsManager settingsManager)
        : base(new EditTemplateArgs(false, importArgs.FilePath, new AppCatalogTemplate
        {
            Name = Path.GetFileName(importArgs.FilePath),
            Applications = importArgs.AppCatalogInfo?.Applications?.ToList() ?? []
        }, importArgs.OnImported), null, applicationManager, registryManager, installerPipeline, settingsManager)
    {
        this.importArgs = importArgs;
        Header = string.Format(GetLocalized("Dialogs_ImportTemplate_Header"), Path.GetFileName(importArgs.FilePath));

        // The editor raises its Save command whenever the selection or IsBusy changes, which is
        // also when Import may change.
        SaveCommand.CanExecuteChanged += (_, _) => ImportCommand.RaiseCanExecuteChanged();
    }

    public string Header { get; }

    public ICommand ImportCommand => importCommand ??= new DelegateCommand(OnImportCommandExecuted, () => !IsBusy && GetImportedApps().Any());

    private IEnumerable<ImportApplicationViewModel> GetImportedApps() =>
        AppsViewSource?.View?.OfType<ImportApplicationViewModel>().Where(app => app.IsSelected != false) ?? [];

    private void OnImportCommandExecuted()
    {
        var name = Path.GetFileName(importArgs.FilePath);
        if (DialogService.ShowConfirmation(string.Format(GetLocalized("Dialogs_ImportTemplate_Import_MessageFormat"), name)) != true)
        {
            return;
        }

        importArgs.OnImported?.Invoke(new AppCatalogTemplate
        {
            Id = Guid.NewGuid(),
            Name = name,
            FilePath = importArgs.FilePath,
            Modified = DateTime.Now,
            Action = "Import",
            Revision = InitRevision,
            Applications = [.. GetImportedApps().Select(app => new ApplicationInfo { Name = app.Name, Vendor = app.Vendor, Version = app.Version, IconUrl = app.IconUrl, IsPortable = app.IsPortable, IsArm = app.IsArmApp })]
        });

        Close();
    }
}
