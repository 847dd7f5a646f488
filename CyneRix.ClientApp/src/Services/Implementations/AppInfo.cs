/*
 * One catalog app record: name, version string and status.
 */
using CyneRix.ClientApp.Models;

namespace CyneRix.ClientApp.Services.Implementations;

public record AppInfo(string Name, string Version, Status Status);
