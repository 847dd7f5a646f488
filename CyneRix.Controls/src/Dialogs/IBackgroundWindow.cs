/*
 * Contract for a window that can show and hide an overlay.
 */
using JetBrains.Annotations;

namespace CyneRix.Controls.Dialogs
{
    [PublicAPI]
    public interface IBackgroundWindow
    {
        void ShowOverlay();

        void HideOverlay();
    }
}
