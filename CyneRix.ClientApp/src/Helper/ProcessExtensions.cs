/*
 * Polls every 50 ms until the process exits; cancellation kills the process tree, then throws.
 */
using System.Diagnostics;

namespace CyneRix.ClientApp.Helper
{
    public static class ProcessExtensions
    {
        public static void WaitForExit(this Process process, CancellationToken token)
        {
            // A null process makes this condition false, so the method returns immediately.
            while (process?.HasExited == false)
            {
                if (token.IsCancellationRequested)
                {
                    process.Kill(true);
                    token.ThrowIfCancellationRequested();
                }
                Thread.Sleep(50);
            }
        }
    }
}
