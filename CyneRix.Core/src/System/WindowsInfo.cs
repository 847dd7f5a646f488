namespace CyneRix.Core.System;

/// <summary>
/// How the PC is managed (domain, Configuration Manager, Intune, Entra ID) and its Windows SKU,
/// as filled in by the client's WindowsHelper.
/// </summary>
public class WindowsInfo
{
    public bool IsPartOfDomain { get; set; }

    public bool IsConfigManagerAvailable { get; set; }

    public bool IsIntuneManagementAvailable { get; set; }

    public bool IsDeviceEntraIdAvailable { get; set; }

    public bool IsUserWorkspaceEntraIdAvailable { get; set; }

    public string Sku { get; set; }
}
