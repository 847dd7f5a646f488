/*
 * Runs a two-stage install pipeline: requests go into a download queue that several parallel
 * download workers consume, and those workers pass finished downloads to a single install worker
 * that installs them one at a time. Both queues are unbounded channels whose workers start in the
 * constructor, so callers only write requests. Each request reports its status through its own
 * Progress and signals that it is finished through OnCompleted, which EnqueueAsync uses to
 * complete one task per batch. Portable applications never reach the install stage because a
 * download worker handles them fully.
 */
using CyneRix.ClientApp.Models;
using CyneRix.ClientApp.Services.Interfaces;
using CyneRix.Core.Models;
using CyneRix.Core.Services.Interfaces;
using System.Threading.Channels;

namespace CyneRix.ClientApp.Services.Implementations
{
    /// <summary>
    /// Callers feed requests in through Enqueue or EnqueueAsync, and the workers started in the
    /// constructor process them.
    /// </summary>
    public class InstallerPipeline : IInstallerPipeline
    {
        /// <summary>
        /// Represents a channel for managing download queue.
        /// </summary>
        private readonly Channel<InstallCommandArgs> downloadQueue = Channel.CreateUnbounded<InstallCommandArgs>();

        /// <summary>
        /// Represents a channel for managing file installation.
        /// </summary>
        private readonly Channel<InstallCommandArgs> installQueue = Channel.CreateUnbounded<InstallCommandArgs>();

        /// <summary>
        /// Represents the installer manager.
        /// </summary>
        private readonly IInstallationManager installerManager;

        private readonly ILogger logger;

        /// <summary>
        /// Represents the installer task.
        /// </summary>
        private Task? installerTask;

        /// <summary>
        /// Represents the maximum number of parallel operations.
        /// </summary>
        private int maxParallelOperations = Environment.ProcessorCount;

        /// <summary>
        /// List of downloaders tasks.
        /// </summary>
        private List<Task> downloaders = [];

        public InstallerPipeline(IInstallationManager installationManager, ILogger logger)
        {
            installerManager = installationManager;
            this.logger = logger;
            // Runs after both dependencies are assigned because the workers it starts use
            // installerManager and logger.
            InitializePipeline();
        }

        private void InitializePipeline()
        {
            // Starts one download worker per processor, so with 8 processors, 8 requests can
            // download at once while one installer runs.
            for (int i = 0; i < maxParallelOperations; i++)
            {
                // With CancellationToken.None and no call here that completes the writers, each
                // loop keeps waiting for new items for the pipeline's lifetime.
                downloaders.Add(Task.Run(() => DownloadWorkerAsync(CancellationToken.None)));
            }

            // A single install worker means installers run one at a time, in the order their
            // downloads finished.
            installerTask = Task.Run(() => InstallWorkerAsync(CancellationToken.None));
        }

        /// <summary>
        /// Represents a worker for downloading files.
        /// </summary>
        private async Task DownloadWorkerAsync(CancellationToken token)
        {
            await foreach (var args in downloadQueue.Reader.ReadAllAsync(token))
            {
                try
                {
                    // A request cancelled while queued still calls OnCompleted, so a batch counter
                    // in EnqueueAsync can still reach zero.
                    if (args.CancellationToken.IsCancellationRequested)
                    {
                        args.Progress.Report((InstallationStatus.Cancelled, ProgressArgs.Empty()));
                        args.OnCompleted?.Invoke();
                        continue;
                    }
                    if (args is InstallPortableCommandArgs portableArgs)
                    {
                        await installerManager.InstallPortableApplicationAsync(portableArgs);
                        args.OnCompleted?.Invoke();
                    }
                    else
                    {
                        // A null or empty path means there is nothing to install, and the request
                        // ends here without a further status report.
                        var installerFilePath = await installerManager.GetInstallerAsync(args);

                        // Checks again because cancellation may arrive while the installer is
                        // downloading.
                        if (args.CancellationToken.IsCancellationRequested)
                        {
                            args.Progress.Report((InstallationStatus.Cancelled, ProgressArgs.Empty()));
                            args.OnCompleted?.Invoke();
                            continue;
                        }

                        if (!string.IsNullOrEmpty(installerFilePath))
                        {
                            args.InstallerFullPath = installerFilePath;
                            args.Progress.Report((InstallationStatus.Pending, ProgressArgs.Empty()));
                            // OnCompleted is not called here because the install worker calls it
                            // after installing.
                            installQueue.Writer.TryWrite(args);
                        }
                        else
                        {
                            args.OnCompleted?.Invoke();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    args.Progress.Report((InstallationStatus.Cancelled, ProgressArgs.Empty()));
                    args.OnCompleted?.Invoke();
                }
                catch (Exception ex)
                {
					// A failed download is logged, reported as Failed, and still completed so
					// waiters are released.
					logger.LogException(ex);
					logger.LogError($"Failed to download the application due to an error {ex.Message}.");
					args.Progress.Report((InstallationStatus.Failed, ProgressArgs.Empty()));
                    args.OnCompleted?.Invoke();
                }
            }
        }

        /// <summary>
        /// Represents a worker for installing files.
        /// </summary>
        private async Task InstallWorkerAsync(CancellationToken token)
        {
            await foreach (var args in installQueue.Reader.ReadAllAsync(token))
            {
                try
                {
                    // The continue still runs the finally block, so a cancelled install also calls
                    // OnCompleted.
                    if (args.CancellationToken.IsCancellationRequested)
                    {
                        args.Progress.Report((InstallationStatus.Cancelled, ProgressArgs.Empty()));
                        continue;
                    }
                    args.Progress.Report((InstallationStatus.Installing, ProgressArgs.Empty()));

                    // Only an explicit true result allows installing; false or null takes the else
                    // branch.
                    bool? installValidation = await args.CanInstallValidationCallback?.Invoke(args.Model);

                    if (installValidation == true)
                    {
                        await installerManager.InstallApplicationAsync(args);
                    }
                    else
                    {
						string mode = args.IsUpdate ? "update" : "install";
						logger.LogInfo($"Not able to {mode} application {args.AppName} due to its running process.");
						// Refused installs are reported as Cancelled, not Failed.
						args.Progress.Report((InstallationStatus.Cancelled, ProgressArgs.Empty()));
					}
                }
                catch (OperationCanceledException)
                {
                    args.Progress.Report((InstallationStatus.Cancelled, ProgressArgs.Empty()));
                }
                catch (Exception ex)
                {
					logger.LogException(ex);
					logger.LogError($"Failed to perform operation for application due to an error {ex.Message}.");
					args.Progress.Report((InstallationStatus.Failed, ProgressArgs.Empty()));
                }
                finally
                {
                    // Runs for every outcome, including cancellation and errors, so each request
                    // that reaches this stage completes exactly once here.
                    args.OnCompleted?.Invoke();
                }
            }
        }

        /// <summary>
        /// The returned task completes when every request has called OnCompleted, whatever its
        /// outcome; an empty call returns an already completed task.
        /// </summary>
        public Task EnqueueAsync(params InstallCommandArgs[] args)
        {
            var tcs = new TaskCompletionSource();
            int remaining = args.Length;

            if (remaining == 0)
            {
                return Task.CompletedTask;
            }

            foreach (var model in args)
            {
                model.Progress.Report((InstallationStatus.Pending, ProgressArgs.Empty()));

                // Replaces any OnCompleted the caller set. For 3 requests, remaining starts at 3,
                // and the third completion brings it to 0 and completes the task.
                model.OnCompleted = () =>
                {
                    // Interlocked is needed because download workers and the install worker can
                    // call this concurrently.
                    if (Interlocked.Decrement(ref remaining) == 0)
                    {
                        tcs.SetResult();
                    }
                };

                downloadQueue.Writer.TryWrite(model);
            }

            return tcs.Task;
        }

        /// <summary>
        /// Sets no completion hook, so whatever OnCompleted the request already carries is called
        /// when it finishes.
        /// </summary>
        public void Enqueue(InstallCommandArgs args)
        {
            args.Progress.Report((InstallationStatus.Pending, ProgressArgs.Empty()));
            downloadQueue.Writer.TryWrite(args);
        }
    }
}
