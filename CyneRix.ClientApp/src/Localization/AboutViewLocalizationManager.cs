/*
 * Exposes each About-screen text as a read-only string property on an instance derived from
 * BaseLocalizationManager, so a view can bind to instance members rather than to the static
 * resource class. Every getter forwards to the same-named static member of About from the imported
 * resource namespace and stores nothing. Each read therefore returns whatever that member yields
 * at that moment. No state is kept here and no order of calls is needed.
 */
using CyneRix.ClientApp.Resources.AboutView;

namespace CyneRix.ClientApp.Localization;

public class AboutViewLocalizationManager : BaseLocalizationManager
{
    /// <summary>
    /// The property name and the resource member name are identical here, as on every line below.
    /// </summary>
    public string AboutView_Header => About.AboutView_Header;
    public string AboutView_AboutVersion_Header => About.AboutView_AboutVersion_Header;
    public string AboutView_Credits_Header => About.AboutView_Credits_Header;
    public string AboutView_Copyrights_Header => About.AboutView_Copyrights_Header;
    public string AboutView_ReleaseNotes_Button => About.AboutView_ReleaseNotes_Button;
    public string AboutView_CheckForUpdates_Button => About.AboutView_CheckForUpdates_Button;
    public string AboutView_Founder_Label => About.AboutView_Founder_Label;
    public string AboutView_Contributions_Label => About.AboutView_Contributions_Label;
    public string AboutView_Help_Header => About.AboutView_Help_Header;
    public string AboutView_Help_Content => About.AboutView_Help_Content;
    public string AboutView_Forum_Button => About.AboutView_Forum_Button;
    public string AboutView_FeatureRequest_Content => About.AboutView_FeatureRequest_Content;
    public string AboutView_FeatureRequest_Button => About.AboutView_FeatureRequest_Button;
    public string AboutView_VoteForApps_Content => About.AboutView_VoteForApps_Content;
    public string AboutView_VoteForApps_Button => About.AboutView_VoteForApps_Button;
    public string AboutView_DiagnosticZip_Content => About.AboutView_DiagnosticZip_Content;
    public string AboutView_DiagnosticZip_Button => About.AboutView_DiagnosticZip_Button;
    public string AboutView_Guide_Label => About.AboutView_Guide_Label;
    public string AboutView_ViewLogsFolder_Button => About.AboutView_ViewLogsFolder_Button;
    public string AboutView_ExportCompleted_Dialog_Title => About.AboutView_ExportCompleted_Dialog_Title;
    public string AboutView_ExportCompleted_Dialog_Message => About.AboutView_ExportCompleted_Dialog_Message;
    /// <summary>
    /// Suffixes such as LabelFormat only name the text. The getter returns it unformatted and
    /// supplies no arguments, leaving any substitution to the caller.
    /// </summary>
    public string AboutView_Version_LabelFormat => About.AboutView_Version_LabelFormat;
    public string AboutView_AppUpToDate_MessageFormat => About.AboutView_AppUpToDate_MessageFormat;
    public string AboutView_UpdateAvailable_ConfirmationMessageFormat => About.AboutView_UpdateAvailable_ConfirmationMessageFormat;
}
