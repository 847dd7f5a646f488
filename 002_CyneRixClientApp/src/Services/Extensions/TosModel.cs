namespace CyneRix.ClientApp.Services.Extensions;

/// <summary>
/// Record to bind to config directly
/// </summary>
/// <param name="IsAccepted">Whether or not we accepted the terms of service</param>
/// <param name="Version">The version we accepted the terms of service to</param>
public record TosModel(bool IsAccepted, string Version);
