namespace CyneRix.Core.System;

/// <summary>
/// The shortcut files found on the desktop at one moment. Empty() means that no snapshot was
/// taken, so restoring it removes nothing.
/// </summary>
public class Shortcuts
{
    private Shortcuts(HashSet<string> files)
    {
        Files = files;
    }

    internal HashSet<string> Files { get; }

    internal static Shortcuts Of(IEnumerable<string> files) => new(new HashSet<string>(files, StringComparer.OrdinalIgnoreCase));

    public static Shortcuts Empty() => new(null);
}
