/*
 * Lets a user configure two scheduled jobs, an update task and an hourly check task, and keeps the
 * injected task scheduler and the persisted settings in step with the form. For the update task,
 * OnLoad reads the stored settings and the live task. LoadFromConfiguration then copies them into
 * backing fields and keeps the loaded object as a baseline plus a clone to edit. Each property
 * setter runs OnTaskOptionsChanged, which writes the selections into the clone; save, remove and
 * enable/disable act on that clone, persist it through SettingsManager and reload it as the new
 * baseline. The check-task settings have no baseline: each setter change immediately updates the
 * task interval and persists all five values.
 */
using CyneRix.ClientApp.Extensions;
using CyneRix.ClientApp.Models;
using CyneRix.Core.Extensions;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings;
using CyneRix.Core.Settings.Models;
using Prism.Commands;
using System.Windows.Input;

namespace CyneRix.ClientApp.ViewModels;

public class SchedulerViewModel : BaseViewModel
{
    /// <summary>
    /// Key for every create, update, lookup and remove call on the update task, and for its
    /// telemetry; if it changes, lookups no longer find a task created under the old name.
    /// </summary>
    private const string TaskName = "RallaTix Home Updater - Update Apps";
    /// <summary>
    /// Key used by UpdateTaskWhenExists and UpdateIntervalForHourlyScheduledTask to find the hourly
    /// check task, and in its telemetry and log messages.
    /// </summary>
    private const string NotificationTaskName = "RallaTix Home Updater - Check Apps";
    private readonly ISystemTaskScheduler taskScheduler;
    /// <summary>
    /// Baseline: the configuration last loaded, saved, toggled or removed. HasChanges compares
    /// against it, and RemoveScheduledTaskCommand is enabled only while its IsActive is true.
    /// </summary>
    private Core.Settings.Models.Scheduler? currentSchedulerConfiguration;
    /// <summary>
    /// Working copy written by OnTaskOptionsChanged. Save, update and remove dereference it with !,
    /// so they rely on OnLoad having run LoadFromConfiguration first.
    /// </summary>
    private Core.Settings.Models.Scheduler? editingSchedulerConfiguration;
    private bool isSchedulerEnabled;
    private DayWrapper? selectedDay;
    private RepeatOptionWrapper? selectedRepeatOption;
    private string? selectedTime;
    private string? selectedTimeOfDay;
    private bool isTaskEnabled;
    private bool isTaskVisible;
    private bool isRunAsap;
    private bool runWhenLoggedOrNot;

    public bool IsSchedulerEnabled
    {
        get => isSchedulerEnabled;
        // Each setter in this group goes through SetProperty with OnTaskOptionsChanged, so a UI
        // edit is mirrored into the working copy and command states are refreshed.
        set => SetProperty(ref isSchedulerEnabled, value, OnTaskOptionsChanged);
    }

    /// <summary>
    /// Seven entries, Sunday through Saturday in DayOfWeek order (values 0 to 6), labelled by the
    /// first three letters of the enum name, for example "Sun" and "Mon".
    /// </summary>
    public List<DayWrapper> Days { get; } =
        Enumerable.Range(0, 7).Select(r => (DayOfWeek)r).Select(d => new DayWrapper(d.ToString().Substring(0, 3), d)).ToList();

    public DayWrapper? SelectedDay
    {
        get => selectedDay;
        set => SetProperty(ref selectedDay, value, OnTaskOptionsChanged);
    }

    public List<RepeatOptionWrapper> RepeatOptions { get; } =
        Enum.GetValues<TaskRepeatOption>().Select(x => new RepeatOptionWrapper(x.GetEnumDescription(), x)).ToList();

    public RepeatOptionWrapper? SelectedRepeatOption
    {
        get => selectedRepeatOption;
        set => SetProperty(ref selectedRepeatOption, value, OnTaskOptionsChanged);
    }

    public List<string> Times { get; } =
        Enumerable.Range(1, 12).SelectMany(x => new[] { $"{x:00}:00", $"{x:00}:30" }).ToList();

    public string? SelectedTime
    {
        get => selectedTime;
        set => SetProperty(ref selectedTime, value, OnTaskOptionsChanged);
    }

    public List<string> TimeOfDay { get; } = new() { "AM", "PM" };

    public string? SelectedTimeOfDay
    {
        get => selectedTimeOfDay;
        set => SetProperty(ref selectedTimeOfDay, value, OnTaskOptionsChanged);
    }

    public bool IsTaskEnabled
    {
        get => isTaskEnabled;
        set => SetProperty(ref isTaskEnabled, value, OnTaskOptionsChanged);
    }

    public bool IsTaskVisible
    {
        get => isTaskVisible;
        set => SetProperty(ref isTaskVisible, value, OnTaskOptionsChanged);
    }

    public bool IsRunAsap
    {
        get => isRunAsap;
        set => SetProperty(ref isRunAsap, value, OnTaskOptionsChanged);
    }

    public bool RunWhenLoggedOrNot
    {
        get => runWhenLoggedOrNot;
        set => SetProperty(ref runWhenLoggedOrNot, value, OnTaskOptionsChanged);
    }

    /// <summary>
    /// Snapshot of the live task, or ScheduledTaskInfo.Empty() while the scheduler is off. It is a
    /// plain auto-property, so LoadTaskInfo raises its change notification by hand.
    /// </summary>
    public ScheduledTaskInfo? TaskInfo { get; set; }

    private ICommand? loadSchedulerSettingsCommand;
    /// <summary>
    /// Each command is created once and cached through ??=, so the bindings and
    /// CommandsRaiseCanExecuteChanged address the same instance. Loading the recommended schedule
    /// is allowed only while the scheduler is enabled.
    /// </summary>
    public ICommand LoadSchedulerSettingsCommand =>
        loadSchedulerSettingsCommand ??= new DelegateCommand(OnLoadSchedulerSettingsCommandExecuted, () => IsSchedulerEnabled);

    private ICommand? saveScheduledTaskCommand;
    /// <summary>
    /// Save needs the scheduler on, all four selections filled and a working copy that differs from
    /// the baseline. Right after a load or save it stays disabled until something is edited.
    /// </summary>
    public ICommand SaveScheduledTaskCommand =>
        saveScheduledTaskCommand ??= new DelegateCommand(OnSaveScheduledTaskCommandExecuted, () => IsSchedulerEnabled && IsValidForSave() && HasChanges());

    private ICommand? removeScheduledTaskCommand;
    public ICommand RemoveScheduledTaskCommand =>
        removeScheduledTaskCommand ??= new DelegateCommand(OnRemoveScheduledTaskCommandExecuted, () => IsSchedulerEnabled && (currentSchedulerConfiguration?.IsActive ?? false));

    private ICommand? updateScheduledTaskCommand;
    /// <summary>
    /// Receives the toggle's new state as bool?, and the handler ignores null. There is no
    /// CanExecute predicate, so CommandsRaiseCanExecuteChanged leaves this command out.
    /// </summary>
    public ICommand UpdateScheduledTaskCommand =>
        updateScheduledTaskCommand ??= new DelegateCommand<bool?>(OnUpdateScheduledTaskCommandExecuted);

    private bool isNotificationTaskEnabled;

    public bool IsNotificationTaskEnabled
    {
        get => isNotificationTaskEnabled;
        // Each notification setter calls OnNotificationTaskOptionsChanged, so every single field
        // change pushes the interval to the task and persists all settings.
        set => SetProperty(ref isNotificationTaskEnabled, value, OnNotificationTaskOptionsChanged);
    }

    /// <summary>
    /// Check intervals from 1 to 24 hours.
    /// </summary>
    public IEnumerable<int> Hours { get; } = GetHoursRange();

    private int selectedHours;

    public int SelectedHours
    {
        get => selectedHours;
        set => SetProperty(ref selectedHours, value, OnNotificationTaskOptionsChanged);
    }

    public IEnumerable<string> Durations { get; } = NotificationSchedulerOptions.Durations;

    private string? selectedDuration;

    public string? SelectedDuration
    {
        get => selectedDuration;
        set => SetProperty(ref selectedDuration, value, OnNotificationTaskOptionsChanged);
    }

    public IEnumerable<string> Expirations { get; } = NotificationSchedulerOptions.WncExpirations;

    private string? selectedExpiration;

    public string? SelectedExpiration
    {
        get => selectedExpiration;
        set => SetProperty(ref selectedExpiration, value, OnNotificationTaskOptionsChanged);
    }

    private bool useWnc;

    public bool UseWnc
    {
        get => useWnc;
        set => SetProperty(ref useWnc, value, OnNotificationTaskOptionsChanged);
    }

    private ICommand? updateNotificationScheduledTaskCommand;
    public ICommand UpdateNotificationScheduledTaskCommand =>
        updateNotificationScheduledTaskCommand ??= new DelegateCommand<bool?>(OnNotificationUpdateScheduledTaskCommandExecuted);

    private ICommand? useRecommendedNotificationSettingsCommand;
    /// <summary>
    /// Enabled only while the check task is enabled.
    /// </summary>
    public ICommand UseRecommendedNotificationSettingsCommand =>
        useRecommendedNotificationSettingsCommand ??= new DelegateCommand(OnUseRecommendedNotificationSettingsCommand, () => IsNotificationTaskEnabled);

    public SchedulerViewModel(ISystemTaskScheduler taskScheduler)
    {
        this.taskScheduler = taskScheduler;
    }

    protected override void OnLoad()
    {
        try
        {
            var scheduler = SettingsManager.GetScheduler();
            // When the task exists, its live enabled flag overrides the stored IsActive, so the
            // toggle shows the task's actual state even if the settings disagree.
            var schedulerTask = taskScheduler.GetScheduledTaskInfo(TaskName);

            if (schedulerTask != null)
            {
                scheduler.IsActive = schedulerTask.IsEnabled;
            }

            // just to be safe
            LoadNotificationScheduledSettings();

            // Falls back to the recommended configuration when none is stored.
            // LoadFromConfiguration makes it the baseline and clones it for editing.
            LoadFromConfiguration(scheduler ?? Core.Settings.Models.Scheduler.GetRecommended());
            // Runs after LoadFromConfiguration because LoadTaskInfo uses the freshly loaded
            // IsSchedulerEnabled to choose between the live task and an empty snapshot.
            LoadTaskInfo();
        }
        catch (Exception ex)
        {
            // Load errors are shown and logged, and the form keeps whatever values were set before
            // the failure.
            DialogService.ShowAlert(ex.Message);
            Logger.LogException(ex);
        }
        finally
        {
            // Runs even after a failure, so the buttons match the fields that did get set.
            CommandsRaiseCanExecuteChanged();
        }
    }

    private void OnTaskOptionsChanged()
    {
        try
        {
            // Edits made while the scheduler is off are not recorded. The early return still
            // passes through the finally block, so command states still refresh.
            if (!IsSchedulerEnabled)
            {
                return;
            }

            // Created here if a setter fires before any configuration has been loaded.
            editingSchedulerConfiguration ??= new Core.Settings.Models.Scheduler();

            if (SelectedDay != null)
            {
                editingSchedulerConfiguration.DayOfWeek = SelectedDay.DayOfWeek;
            }

            if (SelectedRepeatOption != null)
            {
                editingSchedulerConfiguration.RepeatOption = SelectedRepeatOption.RepeatOption;
            }

            // Time is stored only when both halves are chosen, as one string: "07:30" and "PM"
            // give "07:30 PM". LoadFromConfiguration splits it back on the space.
            if (SelectedTime != null && SelectedTimeOfDay != null)
            {
                editingSchedulerConfiguration.Time = $"{SelectedTime} {SelectedTimeOfDay}";
            }

            editingSchedulerConfiguration.RunWhenLoggedOrNot = runWhenLoggedOrNot;
            editingSchedulerConfiguration.IsTaskVisible = IsTaskVisible;
            editingSchedulerConfiguration.IsTaskEnabled = IsTaskEnabled;
            editingSchedulerConfiguration.IsRunAsap = IsRunAsap;
            // Reached only when IsSchedulerEnabled is true because of the early return, so this
            // always stores true.
            editingSchedulerConfiguration.IsActive = IsSchedulerEnabled;
        }
        finally
        {
            CommandsRaiseCanExecuteChanged();
        }
    }

    private bool HasChanges()
    {
        // Returns false when either configuration is missing, so Save stays disabled before a
        // load. Otherwise it uses Scheduler.Equals to compare values.
        return currentSchedulerConfiguration != null && editingSchedulerConfiguration != null && !currentSchedulerConfiguration.Equals(editingSchedulerConfiguration);
    }

    private void LoadTaskInfo()
    {
        TaskInfo = IsSchedulerEnabled ? taskScheduler.GetScheduledTaskInfo(TaskName) : ScheduledTaskInfo.Empty();
        RaisePropertyChanged(nameof(TaskInfo));
    }

    private void OnUpdateScheduledTaskCommandExecuted(bool? state)
    {
        // A null state does nothing.
        if (state == null)
        {
            return;
        }

        try
        {
            // Changes only the existing task's enabled flag. When UpdateTaskWhenExists returns
            // false, nothing is persisted or reloaded.
            var updated = taskScheduler.UpdateTaskWhenExists(TaskName, state.Value);

            if (!updated)
            {
                return;
            }

            editingSchedulerConfiguration!.IsActive = state.Value;
            // Persist, then reload. Passing the working copy to LoadFromConfiguration makes it the
            // new baseline and clones a fresh working copy, so HasChanges turns false.
            SettingsManager.SetScheduler(editingSchedulerConfiguration!);
            LoadFromConfiguration(editingSchedulerConfiguration);
            LoadTaskInfo();

            Logger.LogInfo($"Scheduled task {TaskName} has been updated. Enabled {state.Value}");

            Telemetry.ReportSchedulerTelemetry(TaskName, state.Value ? "ON" : "OFF", "Scheduler");
        }
        catch (Exception ex)
        {
            // If the update throws before SetScheduler, the new state is not persisted. The error
            // is reported with the task name and the exception message.
            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToUpdateTask_MessageFormat"), TaskName, ex.Message));
            Logger.LogException(ex);
        }
        finally
        {
            CommandsRaiseCanExecuteChanged();
        }
    }

    private void OnLoadSchedulerSettingsCommandExecuted()
    {
        var recommended = Core.Settings.Models.Scheduler.GetRecommended();
        // Loading the recommended values resets both the baseline and the working copy. The
        // explicit OnTaskOptionsChanged call then rewrites the working copy from the fields,
        // because the fields were set without their setters.
        LoadFromConfiguration(recommended);
        OnTaskOptionsChanged();

        Telemetry.ReportSchedulerTelemetry(TaskName, "Load Recommended Settings", "Scheduler");
    }

    private void OnRemoveScheduledTaskCommandExecuted()
    {
        try
        {
            // tries to remove the task if it exists
            taskScheduler.RemoveScheduledTask(TaskName);
            // The saved configuration keeps its schedule values but is marked inactive; once it is
            // reloaded, the Remove command becomes disabled.
            editingSchedulerConfiguration!.IsActive = false;
            SettingsManager.SetScheduler(editingSchedulerConfiguration!);
            LoadFromConfiguration(editingSchedulerConfiguration);
            LoadTaskInfo();

            var message = string.Format(GetLocalized("SchedulerView_RemoveTask_Dialog_MessageFormat"), TaskName);
            DialogService.ShowAlert(message);
            Logger.LogInfo(message);

            Telemetry.ReportSchedulerTelemetry(TaskName, "Delete Scheduled Task", "Scheduler");
        }
        catch (Exception ex)
        {
            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToRemoveTask_MessageFormat"), TaskName, ex.Message));
            Logger.LogException(ex);
        }
        finally
        {
            CommandsRaiseCanExecuteChanged();
        }
    }

    private void OnSaveScheduledTaskCommandExecuted()
    {
        // The task relaunches this process (Environment.ProcessPath) with "/auto" when it should
        // be visible and "/silent" otherwise. Its start time is derived from the repeat option,
        // the day and the parsed "hh:mm AM/PM" string.
        var newTask = new TaskCreationOption
        {
            Name = TaskName,
            DayOfWeek = editingSchedulerConfiguration!.DayOfWeek,
            Arguments = editingSchedulerConfiguration!.IsTaskVisible ? "/auto" : "/silent",
            RepeatOption = editingSchedulerConfiguration!.RepeatOption,
            IsEnabled = editingSchedulerConfiguration!.IsTaskEnabled,
            Executable = Environment.ProcessPath!,
            StartTime = Core.Settings.Models.Scheduler.GetStartDateTime(
                editingSchedulerConfiguration!.RepeatOption,
                editingSchedulerConfiguration!.DayOfWeek,
                Core.Settings.Models.Scheduler.ParseTimestamp(editingSchedulerConfiguration!.Time)),
            RunWhenLoggedOrNot = editingSchedulerConfiguration.RunWhenLoggedOrNot,
            Description = "Example apps updating scheduler task",
            IsRunWhenAvailable = editingSchedulerConfiguration.IsRunAsap
        };

        try
        {
            // Settings are persisted only after the task is created. If creation throws, the
            // working copy stays unsaved and Save remains enabled for another attempt.
            taskScheduler.CreateScheduledTask(newTask);
            SettingsManager.SetScheduler(editingSchedulerConfiguration);

            Telemetry.ReportSchedulerTelemetry(TaskName, "Save Schedule", "Scheduler", editingSchedulerConfiguration);

            // The saved configuration becomes the baseline, so HasChanges is false until the next
            // edit.
            LoadFromConfiguration(editingSchedulerConfiguration);
            LoadTaskInfo();

            var message = string.Format(GetLocalized("SchedulerView_CreateTask_Dialog_MessageFormat"), newTask.Name);
            DialogService.ShowAlert(message);
            Logger.LogInfo(message);
        }
        catch (Exception ex)
        {
            DialogService.ShowAlert(string.Format(GetLocalized("Errors_FailedToCreateTask_MessageFormat"), newTask.Name, ex.Message));
            Logger.LogException(ex);
        }
        finally
        {
            CommandsRaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Prism's DelegateCommand does not re-check its predicate by itself, so this is called after
    /// every state change. It re-queries the four commands that have a CanExecute predicate.
    /// </summary>
    private void CommandsRaiseCanExecuteChanged()
    {
        SaveScheduledTaskCommand.RaiseCanExecuteChanged();
        RemoveScheduledTaskCommand.RaiseCanExecuteChanged();
        UseRecommendedNotificationSettingsCommand.RaiseCanExecuteChanged();
        LoadSchedulerSettingsCommand.RaiseCanExecuteChanged();
    }

    private void LoadFromConfiguration(Core.Settings.Models.Scheduler? schedulerConfig)
    {
        // Backing fields are written directly rather than through the properties, so
        // OnTaskOptionsChanged does not run for each value mid-load; the RaisePropertyChanged
        // calls below update the bindings. schedulerConfig must not be null despite the nullable
        // parameter.
        isSchedulerEnabled = schedulerConfig!.IsActive;
        selectedDay = Days.FirstOrDefault(x => x.DayOfWeek == schedulerConfig.DayOfWeek);
        selectedTime = schedulerConfig.Time.Split(' ').FirstOrDefault() ?? "07:30";
        selectedTimeOfDay = schedulerConfig.Time.Split(' ').LastOrDefault() ?? "PM";
        selectedRepeatOption = RepeatOptions.FirstOrDefault(x => x.RepeatOption == schedulerConfig.RepeatOption);
        runWhenLoggedOrNot = schedulerConfig.RunWhenLoggedOrNot;
        isRunAsap = schedulerConfig.IsRunAsap;
        isTaskEnabled = schedulerConfig.IsTaskEnabled;
        isTaskVisible = schedulerConfig.IsTaskVisible;

        currentSchedulerConfiguration = schedulerConfig;
        // The baseline and the editable clone are separate objects, so edits touch only the clone
        // and HasChanges can compare the two.
        editingSchedulerConfiguration = schedulerConfig.Clone();

        RaisePropertyChanged(nameof(IsSchedulerEnabled));
        RaisePropertyChanged(nameof(SelectedDay));
        RaisePropertyChanged(nameof(SelectedTime));
        RaisePropertyChanged(nameof(SelectedTimeOfDay));
        RaisePropertyChanged(nameof(SelectedRepeatOption));
        RaisePropertyChanged(nameof(RunWhenLoggedOrNot));
        RaisePropertyChanged(nameof(IsRunAsap));
        RaisePropertyChanged(nameof(IsTaskEnabled));
        RaisePropertyChanged(nameof(IsTaskVisible));
    }

    private static IEnumerable<int> GetHoursRange() => Enumerable.Range(1, 24);

    private bool IsValidForSave()
    {
        // Reads the fields directly: the scheduler must be enabled and the day, time, AM/PM and
        // repeat selections must all be set.
        return isSchedulerEnabled && selectedDay != null
            && selectedTime != null && selectedTimeOfDay != null
            && selectedRepeatOption != null;
    }

    private void OnNotificationUpdateScheduledTaskCommandExecuted(bool? state)
    {
        try
        {
            if (state == null)
            {
                return;
            }

            // The return value is ignored, so the settings are persisted with the new state
            // whether or not the task existed.
            taskScheduler.UpdateTaskWhenExists(NotificationTaskName, state.Value);

            UpdateNotificationTask(selectedHours, selectedDuration!, selectedExpiration!, state.Value, useWnc);

            // The field is set instead of the property so that OnNotificationTaskOptionsChanged
            // does not run a second update; the notification is raised by hand.
            isNotificationTaskEnabled = state.Value;
            RaisePropertyChanged(nameof(IsNotificationTaskEnabled));

            Logger.LogDebug($"Task {NotificationTaskName} has been {(state.Value ? "enabled" : "disabled")}");
            Telemetry.ReportSchedulerTelemetry(NotificationTaskName, state.Value ? "ON" : "OFF", "Scheduler");
        }
        finally
        {
            // Only this command's predicate depends on IsNotificationTaskEnabled.
            UseRecommendedNotificationSettingsCommand?.RaiseCanExecuteChanged();
        }
    }

    private void LoadNotificationScheduledSettings()
    {
        // Fields are assigned directly so that loading neither calls the task scheduler nor
        // re-persists. A missing duration falls back to "30" and a missing expiration to "120".
        var settings = SettingsManager.GetNotificationScheduler();

        isNotificationTaskEnabled = settings.IsTaskEnabled;
        selectedHours = settings.CheckInterval;
        selectedDuration = settings.PopupDuration ?? "30";
        selectedExpiration = settings.WncExpiration ?? "120";
        useWnc = settings.UseWnc;

        RaisePropertyChanged(nameof(IsNotificationTaskEnabled));
        RaisePropertyChanged(nameof(SelectedHours));
        RaisePropertyChanged(nameof(SelectedDuration));
        RaisePropertyChanged(nameof(SelectedExpiration));
        RaisePropertyChanged(nameof(UseWnc));
    }

    private void OnUseRecommendedNotificationSettingsCommand()
    {
        // Creates the hourly task from the default option and persists the same values. It then
        // mirrors them into the fields without setters, so OnNotificationTaskOptionsChanged is not
        // triggered five times.
        var defaultOption = HourlyTaskCreationOption.GetDefaultOptionForNotificationScheduler();
        taskScheduler.CreateHourlyScheduledTask(defaultOption);

        UpdateNotificationTask(
            defaultOption.HoursInterval,
            defaultOption.NotificationDurationSeconds,
            defaultOption.NotificationExpirationMinutes,
            defaultOption.IsEnabled,
            defaultOption.UseWnc);

        selectedHours = defaultOption.HoursInterval;
        selectedDuration = defaultOption.NotificationDurationSeconds;
        selectedExpiration = defaultOption.NotificationExpirationMinutes;
        useWnc = defaultOption.UseWnc;
        isNotificationTaskEnabled = defaultOption.IsEnabled;

        RaisePropertyChanged(nameof(SelectedHours));
        RaisePropertyChanged(nameof(SelectedDuration));
        RaisePropertyChanged(nameof(SelectedExpiration));
        RaisePropertyChanged(nameof(UseWnc));
        RaisePropertyChanged(nameof(IsNotificationTaskEnabled));

        Logger.LogDebug($"Recommended configuration has been set for {NotificationTaskName}.");

        Telemetry.ReportSchedulerTelemetry(NotificationTaskName, "Load Recommended Settings", "Scheduler");
    }

    private void OnNotificationTaskOptionsChanged()
    {
        // Pushes the current interval to the existing task and persists every current value. The !
        // on duration and expiration relies on LoadNotificationScheduledSettings having filled
        // them.
        taskScheduler.UpdateIntervalForHourlyScheduledTask(NotificationTaskName, selectedHours);
        UpdateNotificationTask(selectedHours, selectedDuration!, selectedExpiration!, isNotificationTaskEnabled, useWnc);

        Logger.LogDebug($"Configuration (duration: {selectedDuration} seconds, interval {selectedHours} hours) has been updated for {NotificationTaskName}.");
    }

    private void UpdateNotificationTask(int hours, string duration, string expiration, bool state, bool useWnc)
    {
        // Builds a fresh settings object on each call, so all five stored values are replaced
        // together and none is kept from before.
        var schedulerSettings = new Core.Settings.Models.NotificationScheduler
        {
            IsTaskEnabled = state,
            PopupDuration = duration,
            WncExpiration = expiration,
            CheckInterval = hours,
            UseWnc = useWnc
        };

        SettingsManager.SetNotificationScheduler(schedulerSettings);
    }
}

/// <summary>
/// Pairs a name with a colour string, using value equality on both.
/// </summary>
public class BindableColor
{
    public string? Name { get; set; }

    public string? Color { get; set; }

    public override bool Equals(object? obj)
    {
        // Two instances are equal when both Name and Color match; null matches null.
        return obj is BindableColor color &&
               color.Name == Name &&
               color.Color == Color;
    }

    public override int GetHashCode()
    {
        // Combines the same two members that Equals compares, so equal instances hash alike, as
        // hashed collections require.
        return HashCode.Combine(Name, Color);
    }
}
