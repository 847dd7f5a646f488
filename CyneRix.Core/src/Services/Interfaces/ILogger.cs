namespace CyneRix.Core.Services.Interfaces
{
    public interface ILogger
    {
        void LogDebug(string message);

        void LogInfo(string message);

        void LogWarning(string message);

        void LogError(string message, Exception exception = null);

        void LogException(Exception exception);
    }
}
