/*
 * Base class for hosted services. StartAsync runs the derived ExecuteAsync on the thread pool with
 * a token linked to the host's token. StopAsync cancels that token, then waits until the work ends
 * or the host's stop token fires.
 */
using Microsoft.Extensions.Hosting;

namespace Cyvatra.Libraries.CSharp.Server.WebJobs.HostedServices;

public abstract class BaseHostedService : IHostedService
{
    protected abstract Task ExecuteAsync(CancellationToken cancellationToken);

    private Task executingTask;
    private CancellationTokenSource cancel;

    Task IHostedService.StartAsync(CancellationToken cancellationToken)
    {
        cancel = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        executingTask = Task.Run(RunAsync);
        // The task is returned only if it has already finished, so an immediate failure reaches
        // the host; otherwise start returns at once.
        return executingTask.IsCompleted ? executingTask : Task.CompletedTask;
    }

    async Task IHostedService.StopAsync(CancellationToken cancellationToken)
    {
        if (executingTask == null)
        {
            return;
        }

        cancel.Cancel();
        await Task.WhenAny(executingTask, Task.Delay(Timeout.InfiniteTimeSpan, cancellationToken));
        // Throws when the host's stop token ended the wait before the work finished.
        cancellationToken.ThrowIfCancellationRequested();
    }

    private async Task RunAsync()
    {
        await ExecuteAsync(cancel.Token);
    }
}
