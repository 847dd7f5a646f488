/*
 * Download progress of one file: the percentage (null while unknown) and the downloaded amount
 * as display text. Empty() is reported for stages without a download.
 */
namespace CyneRix.ClientApp.Models;

public class ProgressArgs
{
    public double? Progress { get; set; }

    public string FormattedDownloadedMb { get; set; }

    public static ProgressArgs Empty() => new();
}
