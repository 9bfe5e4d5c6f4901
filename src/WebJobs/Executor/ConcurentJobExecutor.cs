using System.Collections.Concurrent;
using Cyvatra.Libraries.CSharp.Abstractions.Reports;
using Cyvatra.Libraries.CSharp.Extensions;
using Cyvatra.Libraries.CSharp.Server.WebJobs.Interfaces;

namespace Cyvatra.Libraries.CSharp.Server.WebJobs.Executor;

/// <summary>
/// Runs each job name at most once at a time; jobs are keyed by IWebJob.Name, so two jobs with the
/// same name count as one.
/// </summary>
public class ConcurentJobExecutor : IJobExecutor
{
    private readonly IBugReporter reporter;
    private readonly ConcurrentDictionary<string, Task<bool>> jobs;

    private readonly string tag = typeof(ConcurentJobExecutor).GetTag();

    public ConcurentJobExecutor(IBugReporter reporter = null)
    {
        this.reporter = reporter;
        jobs = new ConcurrentDictionary<string, Task<bool>>();
    }

    public bool IsExecuted(IWebJob job) => jobs.ContainsKey(job.Name);

    public async Task<bool> ExecuteAsync(IWebJob job, bool waitPrevious = false)
    {
        var isExecuted = jobs.ContainsKey(job.Name);

        // Non-short-circuit &, but both sides are plain bools, so the result is the same as &&.
        if (!waitPrevious & isExecuted)
        {
            return false;
        }

        Task<bool> run = null;
        try
        {
            // With waitPrevious, the caller awaits the running task and shares its result instead
            // of starting a new run.
            if (isExecuted)
            {
                // The earlier run may have finished and been removed between the check and this
                // lookup; then false is returned.
                if (jobs.TryGetValue(job.Name, out var task))
                {
                    return await task;
                }
            }
            else
            {
                var start = new Task<Task<bool>>(job.Execute);
                run = start.Unwrap();

                // The run is stored before it starts, so if another caller stored a task for this
                // name meanwhile, this caller does not start the job and is answered as if it had
                // seen that run.
                var task = jobs.GetOrAdd(job.Name, run);
                if (task != run)
                {
                    run = null;
                    return waitPrevious && await task;
                }

                start.RunSynchronously();
                return await task;
            }
        }
        catch (Exception exception)
        {
            // Exceptions are reported, not rethrown, so a failed job returns false.
            reporter?.ProcessException(tag, exception, "");
        }
        finally
        {
            // Only the caller that started the run removes its entry, so a waiter's exit cannot
            // drop the entry of a run still in progress.
            if (run != null)
            {
                jobs.TryRemove(new KeyValuePair<string, Task<bool>>(job.Name, run));
            }
        }

        return false;
    }
}
