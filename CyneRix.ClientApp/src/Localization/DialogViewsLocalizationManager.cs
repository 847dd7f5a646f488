/*
 * Gathers the texts for dialogs into one set of instance properties: template edit, import and
 * export, terms confirmation, build notice and the tray menu. Every getter returns the matching
 * static member of Dialogs each time it is read, so this class keeps no state and requires no call
 * order. Names mirror the resource members one to one, spellings included.
 */
using CyneRix.ClientApp.Resources.DialogViews;

namespace CyneRix.ClientApp.Localization;

public class DialogViewsLocalizationManager : BaseLocalizationManager
{
    /// <summary>
    /// As with the other Format-suffixed entries, this title is returned raw and the caller
    /// supplies any values.
    /// </summary>
    public string Dialogs_EditTemplate_TitleFormat => Dialogs.Dialogs_EditTemplate_TitleFormat;
    public string Dialogs_ImportApps_CancelConfirmation_Message => Dialogs.Dialogs_ImportApps_CancelConfirmation_Message;
    public string Dialogs_ExportTemplate_Update_MessageFormat => Dialogs.Dialogs_ExportTemplate_Update_MessageFormat;
    public string Dialogs_ExportTemplate_Create_MessageFormat => Dialogs.Dialogs_ExportTemplate_Create_MessageFormat;
    public string Dialogs_ImportTemplate_Update_MessageFormat => Dialogs.Dialogs_ImportTemplate_Update_MessageFormat;
    public string Dialogs_ImportTemplate_SuccessfullyInstalled_MessageFormat => Dialogs.Dialogs_ImportTemplate_SuccessfullyInstalled_MessageFormat;
    public string Dialogs_ImportTemplate_RetryInstallation_ConfirmationMessageFormat => Dialogs.Dialogs_ImportTemplate_RetryInstallation_ConfirmationMessageFormat;
    public string Dialogs_SearchBox_WatermarkFormat => Dialogs.Dialogs_SearchBox_WatermarkFormat;
    /// <summary>
    /// The four grid header properties keep the resource member names exactly, so anything
    /// referring to them must use these same spellings.
    /// </summary>
    public string Dialogs_Gird_Name_Header => Dialogs.Dialogs_Gird_Name_Header;
    public string Dialogs_Gird_Publisher_Header => Dialogs.Dialogs_Gird_Publisher_Header;
    public string Dialogs_Gird_Version_Header => Dialogs.Dialogs_Gird_Version_Header;
    public string Dialogs_Gird_Status_Header => Dialogs.Dialogs_Gird_Status_Header;
    public string Dialogs_Cancel_Button => Dialogs.Dialogs_Cancel_Button;
    public string Dialogs_Install_Button => Dialogs.Dialogs_Install_Button;
    /// <summary>
    /// Buttons with tooltips come as two properties each, label and tooltip, read from two distinct
    /// resource entries.
    /// </summary>
    public string Dialogs_Install_Button_Tooltip => Dialogs.Dialogs_Install_Button_Tooltip;
    public string Dialogs_Save_Button => Dialogs.Dialogs_Save_Button;
    public string Dialogs_Save_Button_Tooltip => Dialogs.Dialogs_Save_Button_Tooltip;
    public string Dialogs_ExportTemplate_Header => Dialogs.Dialogs_ExportTemplate_Header;
    public string Dialogs_Export_Button => Dialogs.Dialogs_Export_Button;
    public string Dialogs_ExportTemplate_Export_MessageFormat => Dialogs.Dialogs_ExportTemplate_Export_MessageFormat;
    public string Dialogs_ImportTemplate_Import_MessageFormat => Dialogs.Dialogs_ImportTemplate_Import_MessageFormat;
    public string Dialogs_ImportTemplate_Header => Dialogs.Dialogs_ImportTemplate_Header;
    public string Dialogs_Import_Button => Dialogs.Dialogs_Import_Button;
    public string Dialogs_Import_Button_Tooltip => Dialogs.Dialogs_Import_Button_Tooltip;
    public string Dialogs_TosConfirmation_Header => Dialogs.Dialogs_TosConfirmation_Header;
    public string Dialogs_TosConfirmation_Checkbox_Label => Dialogs.Dialogs_TosConfirmation_Checkbox_Label;
    public string Dialogs_TosConfirmation_Confirm_Button => Dialogs.Dialogs_TosConfirmation_Confirm_Button;
    public string Dialogs_BuildNotice_Content => Dialogs.Dialogs_BuildNotice_Content;
    public string Dialogs_BuildNotice_Header => Dialogs.Dialogs_BuildNotice_Header;
    /// <summary>
    /// The tray message and menu commands read from the Dialogs resource class like the rest, with
    /// no separate resource source.
    /// </summary>
    public string Dialogs_TrayUpdating_Message => Dialogs.Dialogs_TrayUpdating_Message;
    public string Dialogs_Tray_Commands_Open => Dialogs.Dialogs_Tray_Commands_Open;
    public string Dialogs_Tray_Commands_Close => Dialogs.Dialogs_Tray_Commands_Close;
}
