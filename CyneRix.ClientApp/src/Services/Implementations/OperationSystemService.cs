/*
 * Windows System Restore through WMI (root\default, class SystemRestore, method CreateRestorePoint):
 * CreateRestorePointAsync opens a restore point before an install (BEGIN_SYSTEM_CHANGE) and
 * CommitRestorePointAsync closes it afterwards (END_SYSTEM_CHANGE). Windows only.
 */
using System.Management;
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Services.Interfaces;

namespace CyneRix.ClientApp.Services.Implementations;

public class OperationSystemService : IOperationSystemService
{
    private const int ApplicationInstall = 0;
    private const int BeginSystemChange = 100;
    private const int EndSystemChange = 101;

    private readonly ILogger logger;

    public OperationSystemService(ILogger logger)
    {
        this.logger = logger;
    }

    public Task CreateRestorePointAsync(CreateRestorePointArgs args, CancellationToken cancellationToken)
    {
        logger.LogInfo($"[{args.AppName}]: Creating restore point '{args.Description}'.");
        return Task.Run(() => CreateRestorePoint(args.Description, BeginSystemChange), cancellationToken);
    }

    public Task CommitRestorePointAsync(CommitRestorePointArgs args, CancellationToken cancellationToken)
    {
        logger.LogInfo($"Committing restore point '{args.Description}'.");
        return Task.Run(() => CreateRestorePoint(args.Description, EndSystemChange), cancellationToken);
    }

    private static void CreateRestorePoint(string description, int eventType)
    {
        using var systemRestore = new ManagementClass(new ManagementScope(@"\\.\root\default"), new ManagementPath("SystemRestore"), null);
        using var parameters = systemRestore.GetMethodParameters("CreateRestorePoint");
        parameters["Description"] = description;
        parameters["RestorePointType"] = ApplicationInstall;
        parameters["EventType"] = eventType;
        using var result = systemRestore.InvokeMethod("CreateRestorePoint", parameters, null);
        var returnValue = Convert.ToUInt32(result["ReturnValue"]);
        if (returnValue != 0)
        {
            throw new InvalidOperationException($"System Restore returned {returnValue} for '{description}'.");
        }
    }
}
