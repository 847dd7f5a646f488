/*
 * Sends telemetry to Application Insights. The connection string is the client configuration's
 * "ApplicationInsights:ConnectionString"; when it is empty, telemetry is disabled and nothing
 * leaves the machine. A plain value is sent as the event's "Action" property. Dispose flushes
 * what is still buffered.
 */
using CyneRix.Core.Services.Interfaces;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Configuration;

namespace CyneRix.Core.Services.Implementations
{
    public class ApplicationInsightsTelemetry : ITelemetry
    {
        private readonly TelemetryConfiguration telemetryConfiguration;
        private readonly TelemetryClient client;

        public ApplicationInsightsTelemetry(IConfiguration configuration)
        {
            var connectionString = configuration["ApplicationInsights:ConnectionString"];
            telemetryConfiguration = TelemetryConfiguration.CreateDefault();
            if (string.IsNullOrEmpty(connectionString))
            {
                telemetryConfiguration.DisableTelemetry = true;
            }
            else
            {
                telemetryConfiguration.ConnectionString = connectionString;
            }

            client = new TelemetryClient(telemetryConfiguration);
        }

        public Task SendAsync(string eventName, string value)
        {
            return SendAsync(eventName, new Dictionary<string, string> { ["Action"] = value });
        }

        public Task SendAsync(string eventName, Dictionary<string, string> properties)
        {
            client.TrackEvent(eventName, properties);
            return Task.CompletedTask;
        }

        public Task TrackExceptionAsync(Exception exception)
        {
            client.TrackException(exception);
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            client.Flush();
            telemetryConfiguration.Dispose();
        }
    }
}
