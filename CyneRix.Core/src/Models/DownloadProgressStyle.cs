namespace CyneRix.Core.Models;

/// <summary>
/// How the app rows show a running download (appearance setting).
/// </summary>
public enum DownloadProgressStyle
{
    CircleWithDownloadSpeed,
    Indeterminate,
    Percentage
}
