/*
 * Holds button labels, empty-state texts, and filter and layout-switcher tooltips shared across
 * screens. Each is forwarded on read from the static Common resource class, with nothing cached.
 */
using CyneRix.ClientApp.Resources.Common;

namespace CyneRix.ClientApp.Localization;

public class CommonLocalizationManager : BaseLocalizationManager
{
    /// <summary>
    /// The name is written as Resources.Common.Common. Resources resolves through the enclosing
    /// CyneRix.ClientApp namespace, and the last Common is the type inside the namespace of the
    /// same name.
    /// </summary>
    public string Common_Button_Cancel => Resources.Common.Common.Common_Button_Cancel;
    public string Common_Button_Delete => Resources.Common.Common.Common_Button_Delete;
    public string Common_Button_Uninstall => Resources.Common.Common.Common_Button_Uninstall;
    public string Common_EmptyResult_Description => Resources.Common.Common.Common_EmptyResult_Description;
    public string Common_EmptyResult_Header => Resources.Common.Common.Common_EmptyResult_Header;
    public string Common_EmptyCatalog_Header => Resources.Common.Common.Common_EmptyCatalog_Header;
    public string Common_EmptyCatalog_Description => Resources.Common.Common.Common_EmptyCatalog_Description;
    public string Common_Filter_Clear_Button => Resources.Common.Common.Common_Filter_Clear_Button;
    public string Common_Filter_Apply_Button => Resources.Common.Common.Common_Filter_Apply_Button;
    public string Common_LayoutSwitcher_List_Tooltip => Resources.Common.Common.Common_LayoutSwitcher_List_Tooltip;
    public string Common_LayoutSwitcher_Grid_Tooltip => Resources.Common.Common.Common_LayoutSwitcher_Grid_Tooltip;
    public string Common_LayoutSwitcher_Compact_Tooltip => Resources.Common.Common.Common_LayoutSwitcher_Compact_Tooltip;
    /// <summary>
    /// No and Yes sit apart from Cancel and Delete above but read the same resource class.
    /// </summary>
    public string Common_Button_No => Resources.Common.Common.Common_Button_No;
    public string Common_Button_Yes => Resources.Common.Common.Common_Button_Yes;
}
