using CyneRix.Core.Models;
using CyneRix.Core.Settings.Models;

namespace CyneRix.Core.Services.Interfaces
{
    public interface ISystemTaskScheduler
    {
        ScheduledTaskInfo GetScheduledTaskInfo(string taskName);

        bool IsTaskExists(string taskName);

        void CreateScheduledTask(TaskCreationOption option);

        void CreateHourlyScheduledTask(HourlyTaskCreationOption option);

        void CreateStartupTask(string taskName);

        bool UpdateTaskWhenExists(string taskName, bool isEnabled);

        void UpdateIntervalForHourlyScheduledTask(string taskName, int hours);

        void RemoveScheduledTask(string taskName);

        Scheduler MigrateTaskWhenExists(string oldTaskName, string newTaskName, object options);
    }
}
