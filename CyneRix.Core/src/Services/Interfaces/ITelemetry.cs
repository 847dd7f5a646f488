namespace CyneRix.Core.Services.Interfaces
{
    public interface ITelemetry : IDisposable
    {
        Task SendAsync(string eventName, string value);

        Task SendAsync(string eventName, Dictionary<string, string> properties);

        Task TrackExceptionAsync(Exception exception);
    }
}
