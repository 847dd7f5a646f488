namespace CyneRix.ClientApp.Models;

/// <summary>
/// Terms-of-service state kept in the registry key SOFTWARE\RallaTix\TOS; the other property
/// names are the names of further values in that key
/// </summary>
/// <param name="IsAccepted">Whether or not we accepted the terms of service</param>
/// <param name="Version">The version we accepted the terms of service to</param>
public record TosModel(bool IsAccepted, string Version)
{
    public bool Accepted => IsAccepted;

    public DateTime Date { get; init; }

    public bool ShowSchedulerReminder { get; init; } = true;

    public string TelemetryReportedVersion { get; init; }
}
