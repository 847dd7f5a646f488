/*
 * Declares the update service members callers use, with ReleaseInfo taken from the Core models
 * namespace.
 */
using CyneRix.Core.Models;

namespace CyneRix.ClientApp.Services.Interfaces;

public interface IUpdateManager
{
    ReleaseInfo ReleaseInfo { get; }

    bool IsInitialized { get; }
    
    Task InitializeAsync();

    void RunUpdater();

    void RunBackgroundUpdater();

    bool IsUpToDate();
}
