namespace CyneRix.Core.Models;

/// <summary>
/// The downloaded app catalog: its version and date and every app it offers.
/// </summary>
public class ApplicationMetadata
{
    public string Version { get; set; }

    public string VersionDate { get; set; }

    public List<ApplicationDto> AllApplications { get; set; } = [];
}
