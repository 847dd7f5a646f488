/*
 * Sends analytics events through App Center, starting it with Analytics and Crashes when
 * constructed and again before any send if it is not configured. Both SendAsync overloads track
 * the event synchronously and return an already completed task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyneRix.Core.Services.Interfaces;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace CyneRix.Core.Services.Implementations
{
    public class AppCenterTelemetry : ITelemetry
    {
        public AppCenterTelemetry()
        {
            AppCenter.Start("<APPCENTER_APP_SECRET>",
               typeof(Analytics), typeof(Crashes));

        }

        public Task SendAsync(string eventName, string value)
        {
            EnsureAppCenterConfigured();
            // The string is sent as a single property named Action; for example, value "open" is
            // tracked as {Action: open}.
            Analytics.TrackEvent(eventName, new Dictionary<string, string>
            {
                { "Action", value }
            });
            return Task.CompletedTask;
        }

        public Task SendAsync(string eventName, Dictionary<string, string> properties)
        {
            EnsureAppCenterConfigured();
            Analytics.TrackEvent(eventName, properties);
            return Task.CompletedTask;
        }

        static void EnsureAppCenterConfigured()
        {
            // Returning early when App Center is already configured avoids a repeat Start.
            if (AppCenter.Configured)
                return;

            AppCenter.Start("<APPCENTER_APP_SECRET>",
                   typeof(Analytics), typeof(Crashes));
        }
    }
}
