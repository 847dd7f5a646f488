/*
 * Plain settable data for one application entry; its version is free text, unlike the catalog's
 * Version-typed property.
 */
using System;

namespace CyneRix.Core.Models;

public class ApplicationInfo
{
    public string? Name { get; set; }

    public bool IsPortable { get; set; }

    public bool IsArm { get; set; }

    public string? IconUrl { get; set; }

    public string? Version { get; set; }

    public string? Vendor { get; set; }
}
