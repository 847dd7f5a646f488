/*
 * Telemetry events of the scheduler pages and of settings changes. They are sent without waiting,
 * so a slow or failing telemetry channel never holds up the page.
 */
using System.Collections.Generic;
using CyneRix.Core.Services.Interfaces;
using CyneRix.Core.Settings.Models;

namespace CyneRix.ClientApp.Extensions;

public static class TelemetryExtensions
{
    public static void ReportSchedulerTelemetry(this ITelemetry telemetry, string taskName, string action, string source,
                                                Scheduler scheduler = null)
    {
        var properties = new Dictionary<string, string>
        {
            ["Task"] = taskName,
            ["Action"] = action,
            ["Source"] = source
        };

        if (scheduler != null)
        {
            properties["RepeatOption"] = $"{scheduler.RepeatOption}";
            properties["DayOfWeek"] = $"{scheduler.DayOfWeek}";
            properties["Time"] = scheduler.Time ?? string.Empty;
            properties["IsTaskVisible"] = $"{scheduler.IsTaskVisible}";
            properties["RunWhenLoggedOrNot"] = $"{scheduler.RunWhenLoggedOrNot}";
            properties["IsRunAsap"] = $"{scheduler.IsRunAsap}";
        }

        _ = telemetry.SendAsync("Scheduler", properties);
    }

    public static void ReportSettingsChangedTelemetry(this ITelemetry telemetry, string scope, string setting, string value)
    {
        _ = telemetry.SendAsync("Settings Changed", new Dictionary<string, string>
        {
            ["Scope"] = scope,
            ["Setting"] = setting,
            ["Value"] = value
        });
    }
}
