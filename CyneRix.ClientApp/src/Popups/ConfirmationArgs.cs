/*
 * Carries the four strings a confirmation popup shows, with static presets for the uninstaller and
 * the startup manager that fill them from the translation source.
 */
using CyneRix.ClientApp.Localization;

namespace CyneRix.ClientApp.Popups {

    public class ConfirmationArgs {

        public string PrimaryText { get; set; }
        public string SecondaryText { get; set; }
        public string ButtonYes { get; set; }
        public string ButtonNo { get; set; }

        /// <summary>
        /// Each get builds a new instance and reads the translations again, so the text follows the
        /// language active at that moment, and a caller may change the returned object without
        /// touching later ones.
        /// </summary>
        public static ConfirmationArgs UninstallerArgs {
            get => new() {
                PrimaryText = TranslationSource.Instance[".UninstallerView_MultiConfirmation_PrimaryText"],
                SecondaryText = TranslationSource.Instance[".UninstallerView_MultiConfirmation_SecondaryText"],
                ButtonYes = TranslationSource.Instance[".Common_Button_Uninstall"],
                ButtonNo = TranslationSource.Instance[".Common_Button_Cancel"],
            };
        }

        /// <summary>
        /// The single and multiple selection presets differ only in their primary and secondary
        /// text; both use the delete and cancel button labels.
        /// </summary>
        public static ConfirmationArgs StartupManagerSingleSelectionArgs {
            get => new() {
                PrimaryText = TranslationSource.Instance[".StartupView_SingleConfirmation_PrimaryText"],
                SecondaryText = TranslationSource.Instance[".StartupView_SingleConfirmation_SecondaryText"],
                ButtonYes = TranslationSource.Instance[".Common_Button_Delete"],
                ButtonNo = TranslationSource.Instance[".Common_Button_Cancel"],
            };
        }

        public static ConfirmationArgs StartupManagerMultipleSelectionArgs {
            get => new() {
                PrimaryText = TranslationSource.Instance[".StartupView_MultiConfirmation_PrimaryText"],
                SecondaryText = TranslationSource.Instance[".StartupView_MultiConfirmation_SecondaryText"],
                ButtonYes = TranslationSource.Instance[".Common_Button_Delete"],
                ButtonNo = TranslationSource.Instance[".Common_Button_Cancel"],
            };
        }
    }
}
