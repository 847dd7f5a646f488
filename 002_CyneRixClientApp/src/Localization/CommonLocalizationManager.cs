using CyneRix.ClientApp.Resources.Common;

namespace CyneRix.ClientApp.Localization;

public class CommonLocalizationManager : BaseLocalizationManager
{
    public string Common_Button_Cancel => Common.Common_Button_Delete;
    public string Common_Button_Delete => Common.Common_Button_Delete;
    public string Common_Button_Uninstall => Common.Common_Button_Uninstall;
    public string Common_EmptyResult_Description => Common.Common_EmptyResult_Description;
    public string Common_EmptyResult_Header => Common.Common_EmptyResult_Header;
    public string Common_EmptyCatalog_Header => Common.Common_EmptyCatalog_Header;
    public string Common_EmptyCatalog_Description => Common.Common_EmptyCatalog_Description;
    public string Common_Filter_Clear_Button => Common.Common_Filter_Clear_Button;
    public string Common_Filter_Apply_Button => Common.Common_Filter_Apply_Button;
    public string Common_LayoutSwitcher_List_Tooltip => Common.Common_LayoutSwitcher_List_Tooltip;
    public string Common_LayoutSwitcher_Grid_Tooltip => Common.Common_LayoutSwitcher_Grid_Tooltip;
    public string Common_LayoutSwitcher_Compact_Tooltip => Common.Common_LayoutSwitcher_Compact_Tooltip;
    public string Common_Button_No => Common.Common_Button_No;
    public string Common_Button_Yes => Common.Common_Button_Yes;
}
