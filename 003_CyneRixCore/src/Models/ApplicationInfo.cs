using System;

namespace CyneRix.Core.Models;

public class ApplicationInfo
{
    public string? Name { get; set; } = null!;

    public bool IsPortable { get; set; }

    public bool IsArm { get; set; }

    public string? IconUrl { get; set; } = null!;

    public string? Version { get; set; } = null!;

    public string? Vendor { get; set; } = null!;
}
