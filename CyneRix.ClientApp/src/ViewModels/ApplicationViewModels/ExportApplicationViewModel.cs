/*
 * Export entry that is always selectable, with IsInstalled initially false.
 */
namespace CyneRix.ClientApp.ViewModels.ApplicationViewModels;

public class ExportApplicationViewModel : TemplateApplicationViewModelBase
{
    public override bool CanSelect => true;
    public override bool IsInstalled { get; set; } = false;
}
