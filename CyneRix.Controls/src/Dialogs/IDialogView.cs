/*
 * Contract for a closable view that offers an OnClose event to subscribers.
 */
using System;
using JetBrains.Annotations;

namespace CyneRix.Controls.Dialogs
{
    [PublicAPI]
    public interface IDialogView
    {
        event EventHandler<EventArgs>? OnClose;
        
        void Close();
    }
}
