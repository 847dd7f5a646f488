/*
 * Reminder that offers to create the scheduled app-update task. It starts with the recommended
 * schedule; unticking "use recommended" lets the user pick repeat, day and time, from the Scheduler
 * screen's choices, so the time is stored as "hh:mm tt". Yes raises OnSave with the chosen
 * schedule. No, "open scheduler" (which also asks the main window to show the scheduler page) and
 * closing the window raise OnClose, with the way out as Source. Either event carries whether the
 * reminder may show again ("do not show this again" unticked). Exactly one of the two events is
 * raised.
 */
using System.ComponentModel;
using System.Windows;
using CyneRix.ClientApp.Events;
using CyneRix.ClientApp.Views;
using CyneRix.Core.Models;
using CyneRix.Core.Settings.Models;
using MahApps.Metro.Controls;
using Prism.Events;
using Unity;

namespace CyneRix.ClientApp.Popups;

public partial class SchedulerPopup : MetroWindow
{
    private readonly Scheduler recommended = Scheduler.GetRecommended();
    private bool isAnswered;

    public SchedulerPopup()
    {
        InitializeComponent();
        RepeatBox.ItemsSource = Enum.GetValues<TaskRepeatOption>();
        DayBox.ItemsSource = Enum.GetValues<DayOfWeek>();
        TimeBox.ItemsSource = Enumerable.Range(1, 12).SelectMany(x => new[] { $"{x:00}:00", $"{x:00}:30" }).ToList();
        TimeOfDayBox.ItemsSource = new[] { "AM", "PM" };
        UseRecommendedBox.IsChecked = true;
    }

    public event EventHandler<SchedulerArgs> OnSave;

    public event EventHandler<CancelArgs> OnClose;

    private bool ShowReminder => DontAskAgainBox.IsChecked != true;

    private void OnUseRecommendedChanged(object sender, RoutedEventArgs e)
    {
        var useRecommended = UseRecommendedBox.IsChecked == true;
        if (useRecommended)
        {
            RepeatBox.SelectedItem = recommended.RepeatOption;
            DayBox.SelectedItem = recommended.DayOfWeek;
            var time = recommended.Time.Split(' ');
            TimeBox.SelectedItem = time[0];
            TimeOfDayBox.SelectedItem = time[1];
        }

        SettingsPanel.IsEnabled = !useRecommended;
    }

    private void OnYesClick(object sender, RoutedEventArgs e)
    {
        isAnswered = true;
        OnSave?.Invoke(this, new SchedulerArgs
        {
            Day = (DayOfWeek)DayBox.SelectedItem,
            TaskRepeatOption = (TaskRepeatOption)RepeatBox.SelectedItem,
            Time = $"{TimeBox.SelectedItem} {TimeOfDayBox.SelectedItem}",
            ShowReminder = ShowReminder
        });
        Close();
    }

    private void OnOpenSchedulerClick(object sender, RoutedEventArgs e)
    {
        Cancel("Open Scheduler");
        App.UnityContainer.Resolve<IEventAggregator>().GetEvent<RequestNavigate>().Publish(new RequestNavigate { NavigationView = typeof(SchedulerView) });
        Close();
    }

    private void OnNoClick(object sender, RoutedEventArgs e)
    {
        Cancel("No");
        Close();
    }

    private void OnWindowClosing(object sender, CancelEventArgs e)
    {
        if (!isAnswered)
        {
            Cancel("Close");
        }
    }

    private void Cancel(string source)
    {
        isAnswered = true;
        OnClose?.Invoke(this, new CancelArgs { Source = source, ShowReminder = ShowReminder });
    }
}
