/*
 * Exposes the startup view's text as read-only instance properties. Each one reads an entry of the
 * Startup resource class whenever it is accessed, so nothing is cached in this object.
 */
using CyneRix.ClientApp.Resources.StartupView;

namespace CyneRix.ClientApp.Localization
{
    public class StartupViewLocalizationManager : BaseLocalizationManager
    {
        /// <summary>
        /// The property name differs from its resource key: StartupView_HeaderContent reads
        /// StartupView_Header. Both names must be kept in step when either is renamed.
        /// </summary>
        public string StartupView_HeaderContent => Startup.StartupView_Header;
        public string StartupView_Filter_PrimaryList_Header => Startup.StartupView_Filter_PrimaryList_Header;
        public string StartupView_Filter_SecondaryList_Header => Startup.StartupView_Filter_SecondaryList_Header;
        public string StartupView_Refresh_Button => Startup.StartupView_Refresh_Button;
        /// <summary>
        /// Labels for no, one and several selected rows. Only the multiple case is a format entry.
        /// </summary>
        public string StartupView_NoSelection_Label => Startup.StartupView_NoSelection_Label;
        public string StartupView_SingleSelection_Label => Startup.StartupView_SingleSelection_Label;
        public string StartupView_MultipleSelection_LabelFormat => Startup.StartupView_MultipleSelection_LabelFormat;
        /// <summary>
        /// Commands ending in Selected come first, then the single Enable, Disable and Delete
        /// captions.
        /// </summary>
        public string StartupView_Commands_EnableSelected => Startup.StartupView_Commands_EnableSelected;
        public string StartupView_Commands_DisableSelected => Startup.StartupView_Commands_DisableSelected;
        public string StartupView_Commands_DeleteSelected => Startup.StartupView_Commands_DeleteSelected;
        public string StartupView_Commands_Enable => Startup.StartupView_Commands_Enable;
        public string StartupView_Commands_Disable => Startup.StartupView_Commands_Disable;
        public string StartupView_Commands_Delete => Startup.StartupView_Commands_Delete;
        /// <summary>
        /// Column header texts for the grid, ending with the actions column, then the busy-state
        /// text.
        /// </summary>
        public string StartupView_Grid_DisplayName_Header => Startup.StartupView_Grid_DisplayName_Header;
        public string StartupView_Grid_Publisher_Header => Startup.StartupView_Grid_Publisher_Header;
        public string StartupView_Grid_Location_Header => Startup.StartupView_Grid_Location_Header;
        public string StartupView_Grid_Type_Header => Startup.StartupView_Grid_Type_Header;
        public string StartupView_Grid_Status_Header => Startup.StartupView_Grid_Status_Header;
        public string StartupView_Grid_Actions_Header => Startup.StartupView_Grid_Actions_Header;
        public string StartupView_Busy_Content => Startup.StartupView_Busy_Content;

        /// <summary>
        /// Adds nothing beyond the base constructor.
        /// </summary>
        public StartupViewLocalizationManager() : base()
        {
        }
    }
}
