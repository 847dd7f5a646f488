/*
 * Offers the error and failure texts as instance string properties. Each is a direct read of the
 * same-named static member of Errors, with nothing stored in the instance. Most entries are format
 * texts returned as they stand, so inserting details into them is left to the code that reads
 * them.
 */
using CyneRix.ClientApp.Resources.ErrorViews;

namespace CyneRix.ClientApp.Localization;

public class ErrorsLocalizationManager : BaseLocalizationManager
{
    /// <summary>
    /// This text is returned without formatting, so whatever arguments it expects must be supplied
    /// by the caller. Nothing here checks that the text and those arguments match.
    /// </summary>
    public string Errors_UnableToExportZipFile_MessageFormat => Errors.Errors_UnableToExportZipFile_MessageFormat;
    public string Errors_FailedToUpdateTask_MessageFormat => Errors.Errors_FailedToUpdateTask_MessageFormat;
    public string Errors_FailedToCreateTask_MessageFormat => Errors.Errors_FailedToCreateTask_MessageFormat;
    public string Errors_FailedToRemoveTask_MessageFormat => Errors.Errors_FailedToRemoveTask_MessageFormat;
    public string Errors_FailedToImportSettings_MessageFormat => Errors.Errors_FailedToImportSettings_MessageFormat;
    public string Errors_FailedToExportSettings_MessageFormat => Errors.Errors_FailedToExportSettings_MessageFormat;
    public string Errors_FailedToExportAppCatalog_MessageFormat => Errors.Errors_FailedToExportAppCatalog_MessageFormat;
    public string Errors_FailedToImportAppCatalog_MessageFormat => Errors.Errors_FailedToImportAppCatalog_MessageFormat;
    public string Errors_FailedToLoadStatupManager_MessageFormat => Errors.Errors_FailedToLoadStatupManager_MessageFormat;
    public string Errors_FailedToPerformOperation_MessageFormat => Errors.Errors_FailedToPerformOperation_MessageFormat;
    public string Errors_FailedToLoadUninstaller_MessageFormat => Errors.Errors_FailedToLoadUninstaller_MessageFormat;
    public string Errors_FailedToExportCsv_MessageFormat => Errors.Errors_FailedToExportCsv_MessageFormat;
    public string Errors_FailedToInstallApps_MessageFormat => Errors.Errors_FailedToInstallApps_MessageFormat;
    public string Errors_FailedToSaveTemplate_MessageFormat => Errors.Errors_FailedToSaveTemplate_MessageFormat;
    public string Errors_FailedToImportApps_MessageFormat => Errors.Errors_FailedToImportApps_MessageFormat;
    /// <summary>
    /// The names without a Format suffix begin here. In the unhandled-exception group, only the
    /// final entry carries one.
    /// </summary>
    public string Errors_AppAlreadyRunning_Message => Errors.Errors_AppAlreadyRunning_Message;
    public string Errors_UnhandledException_Header => Errors.Errors_UnhandledException_Header;
    public string Errors_UnhandledException_Terminated => Errors.Errors_UnhandledException_Terminated;
    public string Errors_UnhandledException_MessageFormat => Errors.Errors_UnhandledException_MessageFormat;
}
