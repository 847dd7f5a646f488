namespace CyneRix.Core.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// Longest telemetry property value kept; longer values are cut.
    /// </summary>
    private const int MaxReportableLength = 125;

    /// <summary>
    /// Makes a value fit for a telemetry property: line breaks and runs of white space become one
    /// space, the ends are trimmed and the text is cut to 125 characters.
    /// </summary>
    public static string ToReportable(this string value)
    {
        var text = string.Join(' ', value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        return text.Length > MaxReportableLength ? text[..MaxReportableLength] : text;
    }
}
