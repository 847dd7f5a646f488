/*
 * Exposes the scheduler view's text as read-only instance properties. Each forwards to the
 * identically named entry of the Scheduler resource class. Because the getters are
 * expression-bodied, the value is read from the resource class on every access and nothing is
 * cached in this object.
 */
using CyneRix.ClientApp.Resources.SchedulerView;
using CyneRix.ClientApp.Resources.SettingsView;

namespace CyneRix.ClientApp.Localization
{
    public class SchedulerViewLocalizationManager : BaseLocalizationManager
    {
        /// <summary>
        /// Header and command captions, followed by the two dialog message entries used when
        /// creating and removing a task.
        /// </summary>
        public string SchedulerView_Header => Scheduler.SchedulerView_Header;
        public string SchedulerView_Commands_LoadRecommendedSettings => Scheduler.SchedulerView_Commands_LoadRecommendedSettings;
        public string SchedulerView_Commands_DeleteSchedulerTask => Scheduler.SchedulerView_Commands_DeleteSchedulerTask;
        public string SchedulerView_Commands_SaveSchedulerTask => Scheduler.SchedulerView_Commands_SaveSchedulerTask;
        public string SchedulerView_CreateTask_Dialog_MessageFormat => Scheduler.SchedulerView_CreateTask_Dialog_MessageFormat;
        public string SchedulerView_RemoveTask_Dialog_MessageFormat => Scheduler.SchedulerView_RemoveTask_Dialog_MessageFormat;

        /// <summary>
        /// Field labels for a task's timing, options, run history and command. RunAsap,
        /// TaskEnabled, TaskVisibility and RunWhenLogged each also have a _Tooltip entry with the
        /// same stem.
        /// </summary>
        public string SchedulerView_Labels_Time => Scheduler.SchedulerView_Labels_Time;
        public string SchedulerView_Labels_Repeat => Scheduler.SchedulerView_Labels_Repeat;
        public string SchedulerView_Labels_RunAsap => Scheduler.SchedulerView_Labels_RunAsap;
        public string SchedulerView_Labels_RunAsap_Tooltip => Scheduler.SchedulerView_Labels_RunAsap_Tooltip;
        public string SchedulerView_Labels_TaskEnabled => Scheduler.SchedulerView_Labels_TaskEnabled;
        public string SchedulerView_Labels_TaskEnabled_Tooltip => Scheduler.SchedulerView_Labels_TaskEnabled_Tooltip;
        public string SchedulerView_Labels_NextRun => Scheduler.SchedulerView_Labels_NextRun;
        public string SchedulerView_Labels_MissedRuns => Scheduler.SchedulerView_Labels_MissedRuns;
        public string SchedulerView_Labels_TaskVisibility => Scheduler.SchedulerView_Labels_TaskVisibility;
        public string SchedulerView_Labels_TaskVisibility_Tooltip => Scheduler.SchedulerView_Labels_TaskVisibility_Tooltip;
        public string SchedulerView_Labels_RunWhenLogged => Scheduler.SchedulerView_Labels_RunWhenLogged;
        public string SchedulerView_Labels_RunWhenLogged_Tooltip => Scheduler.SchedulerView_Labels_RunWhenLogged_Tooltip;
        public string SchedulerView_Labels_LastRun => Scheduler.SchedulerView_Labels_LastRun;
        public string SchedulerView_Labels_Command => Scheduler.SchedulerView_Labels_Command;

        /// <summary>
        /// Adds nothing beyond the base constructor, since every value comes from the resource
        /// class when read.
        /// </summary>
        public SchedulerViewLocalizationManager() : base()
        {
        }
    }
}
