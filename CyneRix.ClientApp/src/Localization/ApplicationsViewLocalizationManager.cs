/*
 * Supplies the texts of the applications screen as instance string properties: sidebar menu, tabs,
 * search box, filters, the My Apps commands and the grid headers. Each getter reads the static
 * member of ApplicationsView at the moment it is accessed and keeps no copy, so the class holds no
 * state of its own. Paired _OFF and _ON properties give separate texts for the two states of a
 * toggle, and the caller picks which one to show. These getters call no members inherited from
 * BaseLocalizationManager.
 */
using CyneRix.ClientApp.Resources.ApplicationsView;

namespace CyneRix.ClientApp.Localization;

public class ApplicationsViewLocalizationManager : BaseLocalizationManager
{
    /// <summary>
    /// The six navigation items differ only by their numeric suffix. Which menu entry each number
    /// belongs to is decided by whatever binds to it, not here.
    /// </summary>
    public string AppsView_SidebarMenu_Navigation_Item_1 => ApplicationsView.AppsView_SidebarMenu_Navigation_Item_1;
    public string AppsView_SidebarMenu_Navigation_Item_2 => ApplicationsView.AppsView_SidebarMenu_Navigation_Item_2;
    public string AppsView_SidebarMenu_Navigation_Item_3 => ApplicationsView.AppsView_SidebarMenu_Navigation_Item_3;
    public string AppsView_SidebarMenu_Navigation_Item_4 => ApplicationsView.AppsView_SidebarMenu_Navigation_Item_4;
    public string AppsView_SidebarMenu_Navigation_Item_5 => ApplicationsView.AppsView_SidebarMenu_Navigation_Item_5;
    public string AppsView_SidebarMenu_Navigation_Item_6 => ApplicationsView.AppsView_SidebarMenu_Navigation_Item_6;
    public string AppsView_Tabs_MyApps => ApplicationsView.AppsView_Tabs_MyApps;
    public string AppsView_Tabs_AppsLibrary => ApplicationsView.AppsView_Tabs_AppsLibrary;
    /// <summary>
    /// This is the tooltip pair for the category pin button: the caller chooses OFF or ON by the
    /// button's current state.
    /// </summary>
    public string AppsView_CategoryPinUnpinButton_OFF_Tooltip => ApplicationsView.AppsView_CategoryPinUnpinButton_OFF_Tooltip;
    public string AppsView_CategoryPinUnpinButton_ON_Tooltip => ApplicationsView.AppsView_CategoryPinUnpinButton_ON_Tooltip;
    /// <summary>
    /// Format-suffixed texts are returned unformatted, and filling any placeholders is left to the
    /// reader of this property.
    /// </summary>
    public string AppsView_SearchBox_WtermarkFormat => ApplicationsView.AppsView_SearchBox_WtermarkFormat;
    public string AppsView_Sidebar_Summary_Label => ApplicationsView.AppsView_Sidebar_Summary_Label;
    public string AppsView_Sidebar_AppsToInstall_Label => ApplicationsView.AppsView_Sidebar_AppsToInstall_Label;
    public string AppsView_Sidebar_AppsToUpdate_Label => ApplicationsView.AppsView_Sidebar_AppsToUpdate_Label;
    public string AppsView_Sidebar_CacheLocation_Button => ApplicationsView.AppsView_Sidebar_CacheLocation_Button;
    public string AppsView_Sidebar_PortablesLocation_Button => ApplicationsView.AppsView_Sidebar_PortablesLocation_Button;
    public string AppsView_Sidebar_StartUpdater_Button => ApplicationsView.AppsView_Sidebar_StartUpdater_Button;
    public string AppsView_Sidebar_CancelUpdater_Button => ApplicationsView.AppsView_Sidebar_CancelUpdater_Button;
    public string AppsView_Sidebar_Rescan_Button => ApplicationsView.AppsView_Sidebar_Rescan_Button;
    public string AppsView_Sidebar_AllUpToDate_Label => ApplicationsView.AppsView_Sidebar_AllUpToDate_Label;
    public string AppsView_Busy_Content => ApplicationsView.AppsView_Busy_Content;
    /// <summary>
    /// This text is returned raw, so a confirmation built from it must supply its own arguments
    /// when formatting.
    /// </summary>
    public string AppsView_KIllProcess_ConfirmationMessageFormat => ApplicationsView.AppsView_KIllProcess_ConfirmationMessageFormat;
    public string AppsView_Banner_Content => ApplicationsView.AppsView_Banner_Content;
    public string AppsView_Banner_Demo_Button => ApplicationsView.AppsView_Banner_Demo_Button;
    public string AppsView_Filter_PrimaryList_Header => ApplicationsView.AppsView_Filter_PrimaryList_Header;
    public string AppsView_Filter_SecondaryList_Header => ApplicationsView.AppsView_Filter_SecondaryList_Header;
    /// <summary>
    /// Three OFF/ON pairs follow, for scanning, silent install and auto-update. Each pair maps to
    /// two separate resource entries rather than one text with a switch.
    /// </summary>
    public string AppsView_MyApps_Commands_Scanning_OFF => ApplicationsView.AppsView_MyApps_Commands_Scanning_OFF;
    public string AppsView_MyApps_Commands_Scanning_ON => ApplicationsView.AppsView_MyApps_Commands_Scanning_ON;
    public string AppsView_MyApps_Commands_SilentInstall_OFF => ApplicationsView.AppsView_MyApps_Commands_SilentInstall_OFF;
    public string AppsView_MyApps_Commands_SilentInstall_ON => ApplicationsView.AppsView_MyApps_Commands_SilentInstall_ON;
    public string AppsView_MyApps_Commands_AutoUpdate_OFF => ApplicationsView.AppsView_MyApps_Commands_AutoUpdate_OFF;
    public string AppsView_MyApps_Commands_AutoUpdate_ON => ApplicationsView.AppsView_MyApps_Commands_AutoUpdate_ON;
    public string AppsView_MyApps_Commands_Reinstall => ApplicationsView.AppsView_MyApps_Commands_Reinstall;
    /// <summary>
    /// The resource member read here is spelled differently from the property name, so a search for
    /// one name will not find the other. Both spellings must be kept as they are unless the
    /// resource is renamed too.
    /// </summary>
    public string AppsView_MyApps_Commands_Redownload => ApplicationsView.AppsView_MyApps_Commands_Redownoad;
    public string AppsView_MyApps_Commands_Uninstall => ApplicationsView.AppsView_MyApps_Commands_Uninstall;
    public string AppsView_MyApps_Commands_OpenWebPage => ApplicationsView.AppsView_MyApps_Commands_OpenWebPage;
    public string AppsView_MyApps_Commands_UpdateButton_Tooltip => ApplicationsView.AppsView_MyApps_Commands_UpdateButton_Tooltip;
    public string AppsView_MyApps_Commands_Install => ApplicationsView.AppsView_MyApps_Commands_Install;
    public string AppsView_MyApps_AppAlreadyInstalled_Tooltip => ApplicationsView.AppsView_MyApps_AppAlreadyInstalled_Tooltip;
    public string AppsView_MyApps_Category_Header => ApplicationsView.AppsView_MyApps_Category_Header;
    /// <summary>
    /// The grid column headers are plain pass-throughs, and their sequence here implies no column
    /// order.
    /// </summary>
    public string AppsView_Grid_Actions_Header => ApplicationsView.AppsView_Grid_Actions_Header;
    public string AppsView_Grid_DisplayName_Header => ApplicationsView.AppsView_Grid_DisplayName_Header;
    public string AppsView_Grid_Publisher_Header => ApplicationsView.AppsView_Grid_Publisher_Header;
    public string AppsView_Grid_Status_Header => ApplicationsView.AppsView_Grid_Status_Header;
    public string AppsView_Grid_Version_Header => ApplicationsView.AppsView_Grid_Version_Header;
}
