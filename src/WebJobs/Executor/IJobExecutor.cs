/*
 * Contract for running web jobs and checking whether a job is currently executing.
 */
using Cyvatra.Libraries.CSharp.Server.WebJobs.Interfaces;

namespace Cyvatra.Libraries.CSharp.Server.WebJobs.Executor;

public interface IJobExecutor
{
    bool IsExecuted(IWebJob job);

    Task<bool> ExecuteAsync(IWebJob job, bool waitPrevious = false);
}
