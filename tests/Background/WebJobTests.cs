/*
 * Tests ConcurentJobExecutor on several points. While a job runs, a plain second call answers
 * false, and a call with waitPrevious receives the running result. A call made from inside the
 * job's start does not run it again. A failing job is reported and answers false. GatedJob returns
 * its result from a TaskCompletionSource, so the test decides when each run finishes.
 */
using Cyvatra.Libraries.CSharp.Server.Tests.Support;
using Cyvatra.Libraries.CSharp.Server.WebJobs.Executor;
using Cyvatra.Libraries.CSharp.Server.WebJobs.Interfaces;
using Xunit;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Background;

public class GatedJob : IWebJob
{
    /// <summary>
    /// Asynchronous continuations keep SetResult from running the executor's awaiting code inline
    /// inside the test's call.
    /// </summary>
    public TaskCompletionSource<bool> Gate { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public int Runs { get; private set; }

    /// <summary>
    /// Invoked at the start of Execute, before the gate's task is returned, so a test can re-enter
    /// the executor mid-start.
    /// </summary>
    public Action Starting { get; set; }

    public string Name => "gated";

    public Task<bool> Execute()
    {
        // Counts Execute calls, so a second run would show up as 2.
        Runs++;
        Starting?.Invoke();
        return Gate.Task;
    }
}

/// <summary>
/// ConcurentJobExecutor.
/// </summary>
public class WebJobTests
{
    [Fact]
    public async Task RunningJobRefusesASecondRunAndSharesItsResultWithAWaiter()
    {
        IJobExecutor executor = new ConcurentJobExecutor();
        var job = new GatedJob();

        var first = executor.ExecuteAsync(job);
        // Awaited at once, because the refusal has to come back without waiting for the pending
        // first run.
        var refused = await executor.ExecuteAsync(job);
        var waiter = executor.ExecuteAsync(job, waitPrevious: true);
        Assert.True(executor.IsExecuted(job));
        // Opening the gate completes both the first run and the waiting call.
        job.Gate.SetResult(true);

        Assert.False(refused);
        Assert.True(await first);
        Assert.True(await waiter);
        Assert.False(executor.IsExecuted(job));
    }

    [Fact]
    public async Task CallerArrivingWhileTheJobStartsDoesNotRunItAgain()
    {
        IJobExecutor executor = new ConcurentJobExecutor();
        var job = new GatedJob();
        Task<bool> second = null;
        // The hook clears itself first so the nested call cannot recurse, then calls ExecuteAsync
        // while the first call is still inside Execute.
        job.Starting = () => { job.Starting = null; second = executor.ExecuteAsync(job); };

        var first = executor.ExecuteAsync(job);
        job.Gate.SetResult(true);

        Assert.True(await first);
        Assert.False(await second);
        Assert.Equal(1, job.Runs);
    }

    [Fact]
    public async Task FailedJobIsReportedAndAnswersFalse()
    {
        var reporter = new RecordingReporter();
        IJobExecutor executor = new ConcurentJobExecutor(reporter);
        var job = new GatedJob();
        // The gate faults before the run, so Execute returns an already faulted task.
        job.Gate.SetException(new InvalidOperationException("job failed"));

        Assert.False(await executor.ExecuteAsync(job));
        var report = Assert.Single(reporter.Reports);
        Assert.Equal("ConcurentJobExecutor", report.Tag);
        Assert.Equal("job failed", report.Exception.Message);
    }
}
