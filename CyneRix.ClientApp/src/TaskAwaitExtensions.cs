/*
 * Waits for a task from synchronous code and rethrows its exception. On the UI thread the wait
 * keeps the dispatcher running (a nested frame until the task ends), so a task that continues on
 * the UI thread can finish instead of deadlocking.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace CyneRix.ClientApp;

public static class TaskAwaitExtensions
{
    public static void Await(this Task task)
    {
        if (!task.IsCompleted && SynchronizationContext.Current is DispatcherSynchronizationContext)
        {
            var frame = new DispatcherFrame();
            task.ContinueWith(_ => frame.Continue = false, TaskScheduler.Default);
            Dispatcher.PushFrame(frame);
        }

        task.GetAwaiter().GetResult();
    }
}
