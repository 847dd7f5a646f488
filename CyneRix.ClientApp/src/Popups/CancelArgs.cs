/*
 * How the scheduler reminder popup was left without saving (Source names the button or the window
 * close, for telemetry) and whether the reminder may be shown again.
 */
namespace CyneRix.ClientApp.Popups;

public class CancelArgs : EventArgs
{
    public string Source { get; set; }

    public bool ShowReminder { get; set; }
}
