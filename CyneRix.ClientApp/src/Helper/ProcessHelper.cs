/*
 * Lists a process and all its descendants that are still running, found through WMI
 * (Win32_Process.ParentProcessId). Uninstallers often hand the work to a child process and exit,
 * so waiting for the whole tree waits for the real uninstall.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;

namespace CyneRix.ClientApp.Helper;

public static class ProcessHelper
{
    public static IEnumerable<Process> GetAssociatedProcesses(int processId)
    {
        var processes = new List<Process>();
        TryAdd(processes, processId);

        var parents = new Queue<int>([processId]);
        var seen = new HashSet<int> { processId };
        while (parents.Count != 0)
        {
            using var searcher = new ManagementObjectSearcher(
                $"SELECT ProcessId FROM Win32_Process WHERE ParentProcessId = {parents.Dequeue()}");
            foreach (var child in searcher.Get())
            {
                using (child)
                {
                    int childId = Convert.ToInt32(child["ProcessId"]);
                    if (seen.Add(childId))
                    {
                        TryAdd(processes, childId);
                        parents.Enqueue(childId);
                    }
                }
            }
        }

        return processes;
    }

    private static void TryAdd(List<Process> processes, int processId)
    {
        try
        {
            processes.Add(Process.GetProcessById(processId));
        }
        catch (ArgumentException)
        {
            // The process has already exited.
        }
    }
}
