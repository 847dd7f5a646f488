/*
 * Exposes the uninstaller view's text as read-only instance properties. Each forwards to the
 * identically named entry of the Uninstaller resource class, and the expression-bodied getters
 * read it on every access instead of storing it here.
 */
using CyneRix.ClientApp.Resources.UninstallerView;

namespace CyneRix.ClientApp.Localization
{
    public class UninstallerViewLocalizationManager : BaseLocalizationManager
    {
        public string UninstallerView_Header => Uninstaller.UninstallerView_Header;
        /// <summary>
        /// The spelling Wtermark is part of both the property name and the resource key, so
        /// bindings must use it exactly as written. It is a format entry, unlike the plain header
        /// above.
        /// </summary>
        public string UninstallerView_SearchBox_WtermarkFormat => Uninstaller.UninstallerView_SearchBox_WtermarkFormat;
        public string UninstallerView_Filter_PrimaryList_Header => Uninstaller.UninstallerView_Filter_PrimaryList_Header;
        public string UninstallerView_Filter_SecondaryList_Header => Uninstaller.UninstallerView_Filter_SecondaryList_Header;
        public string UninstallerView_Refresh_Button => Uninstaller.UninstallerView_Refresh_Button;
        /// <summary>
        /// Labels for no, one and several selected rows. Only the multiple case is a format entry.
        /// </summary>
        public string UninstallerView_NoSelection_Label => Uninstaller.UninstallerView_NoSelection_Label;
        public string UninstallerView_SingleSelection_Label => Uninstaller.UninstallerView_SingleSelection_Label;
        public string UninstallerView_MultipleSelection_LabelFormat => Uninstaller.UninstallerView_MultipleSelection_LabelFormat;
        /// <summary>
        /// Bulk actions on the selection: uninstalling and exporting to CSV.
        /// </summary>
        public string UninstallerView_Commands_UninstallSelected => Uninstaller.UninstallerView_Commands_UninstallSelected;
        public string UninstallerView_Commands_ExportCsv => Uninstaller.UninstallerView_Commands_ExportCsv;
        /// <summary>
        /// Column header texts for the grid, followed by the per-row uninstall caption.
        /// </summary>
        public string UninstallerView_Grid_DisplayName_Header => Uninstaller.UninstallerView_Grid_DisplayName_Header;
        public string UninstallerView_Grid_Version_Header => Uninstaller.UninstallerView_Grid_Version_Header;
        public string UninstallerView_Grid_Publisher_Header => Uninstaller.UninstallerView_Grid_Publisher_Header;
        public string UninstallerView_Grid_InstallDate_Header => Uninstaller.UninstallerView_Grid_InstallDate_Header;
        public string UninstallerView_Grid_Actions_Header => Uninstaller.UninstallerView_Grid_Actions_Header;
        public string UninstallerView_Commands_Uninstall => Uninstaller.UninstallerView_Commands_Uninstall;
        /// <summary>
        /// Title and message of the dialog shown once a CSV export completes. The message is a
        /// format entry.
        /// </summary>
        public string UninstallerView_ExportCompleted_Dialog_Title => Uninstaller.UninstallerView_ExportCompleted_Dialog_Title;
        public string UninstallerView_ExportCompleted_Dialog_MessageFormat => Uninstaller.UninstallerView_ExportCompleted_Dialog_MessageFormat;
        public string UninstallerView_Busy_Content => Uninstaller.UninstallerView_Busy_Content;
        /// <summary>
        /// Two texts for confirming an action on several applications at once, kept as separate
        /// primary and secondary entries.
        /// </summary>
        public string UninstallerView_MultiConfirmation_PrimaryText => Uninstaller.UninstallerView_MultiConfirmation_PrimaryText;
        public string UninstallerView_MultiConfirmation_SecondaryText => Uninstaller.UninstallerView_MultiConfirmation_SecondaryText;

        /// <summary>
        /// Adds nothing beyond the base constructor.
        /// </summary>
        public UninstallerViewLocalizationManager() : base()
        {
        }
    }
}
