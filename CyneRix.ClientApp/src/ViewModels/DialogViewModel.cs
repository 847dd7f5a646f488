/*
 * Base of the view models shown inside a dialog. The dialog view sets itself as Owner when it
 * creates the view model; Close asks that view to close, which closes the window around it.
 */
using CyneRix.Controls.Dialogs;

namespace CyneRix.ClientApp.ViewModels;

public abstract class DialogViewModel : BaseViewModel
{
    public IDialogView Owner { get; set; }

    public void Close()
    {
        Owner.Close();
    }
}
