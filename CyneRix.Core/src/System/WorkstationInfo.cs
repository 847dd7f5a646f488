using System.Globalization;
using System.Management;

namespace CyneRix.Core.System;

/// <summary>
/// Operating system name and version (from WMI Win32_OperatingSystem) and the user's region,
/// shown on the About screen and written to the diagnostic zip.
/// </summary>
public class WorkstationInfo
{
    public string OsName { get; set; }

    public string OsVersion { get; set; }

    public string Region { get; set; }

    public static WorkstationInfo GetInfo()
    {
        var info = new WorkstationInfo { Region = RegionInfo.CurrentRegion.EnglishName };

        using var searcher = new ManagementObjectSearcher("SELECT Caption, Version FROM Win32_OperatingSystem");
        using var results = searcher.Get();

        foreach (ManagementObject os in results)
        {
            info.OsName = os["Caption"]?.ToString();
            info.OsVersion = os["Version"]?.ToString();
            os.Dispose();
        }

        return info;
    }
}
