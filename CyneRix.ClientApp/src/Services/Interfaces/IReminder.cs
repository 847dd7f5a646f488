namespace CyneRix.ClientApp.Services.Interfaces
{
    /// <summary>
    /// Reminds the user to schedule the apps update.
    /// </summary>
    public interface IReminder
    {
        bool IsReminderEnabled();
        void ShowSchedulerReminder();
    }
}
