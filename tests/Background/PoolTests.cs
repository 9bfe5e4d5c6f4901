/*
 * Tests Async.Pool.TaskPool and the older Async.TaskPool types, which are aliased so they don't
 * clash with the new TaskPool. The tests cover processing every item once, keeping the work within
 * the worker limit, chunking, handlers resolved per scope through DI, fail policies, cancellation
 * and argument checks. Gauge counts how many calls are running at once and records the peak and
 * the finished values. GaugeHandler forwards pool items, either single or in chunks, to a shared
 * Gauge and counts its own disposals there.
 */
using Cyvatra.Libraries.CSharp.Server.Async.Pool;
using Cyvatra.Libraries.CSharp.Server.Async.Pool.Abstractions;
using Cyvatra.Libraries.CSharp.Server.Async.Pool.Models;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using OlderTaskPool = Cyvatra.Libraries.CSharp.Server.Async.TaskPool<int>;
using OlderNumberPool = Cyvatra.Libraries.CSharp.Server.Async.TaskPool;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Background;

/// <summary>
/// Counts how many items are in work at once, and the most ever seen.
/// </summary>
public class Gauge
{
    /// <summary>
    /// Number of RunAsync calls currently between their increment and decrement.
    /// </summary>
    private int running;
    /// <summary>
    /// Highest value of running seen so far; it is raised only through InterlockedMax.
    /// </summary>
    private int most;
    /// <summary>
    /// A public field rather than a property so that handlers can pass it by ref to
    /// Interlocked.Increment.
    /// </summary>
    public int DisposedHandlers;
    /// <summary>
    /// Values whose work finished, in no fixed order; the tests sort them before comparing.
    /// </summary>
    public readonly System.Collections.Concurrent.ConcurrentBag<int> Done = new();

    public int Most => most;

    /// <summary>
    /// Increments, records the peak, and holds the slot for 5 ms so that concurrent calls overlap
    /// and Most can reflect the worker limit. It then records the value and decrements.
    /// </summary>
    public async Task RunAsync(int value)
    {
        var now = Interlocked.Increment(ref running);
        InterlockedMax(now);
        await Task.Delay(5);
        Done.Add(value);
        Interlocked.Decrement(ref running);
    }

    /// <summary>
    /// Lock-free maximum that retries only while value still exceeds most and the compare-exchange
    /// lost a race. Example: most is 2 and value is 3, but another thread writes 4 first; the CAS
    /// fails, the reread gives 4, 3 &gt; 4 is false, and the loop stops.
    /// </summary>
    private void InterlockedMax(int value)
    {
        int seen;
        while (value > (seen = most) && Interlocked.CompareExchange(ref most, value, seen) != seen)
        {
        }
    }
}

/// <summary>
/// One type serves both single-item pools and chunked pools, so the same scoped registration works
/// in both runs.
/// </summary>
public class GaugeHandler : ITaskPoolHandler<int>, ITaskPoolHandler<IEnumerable<int>>, IDisposable
{
    private readonly Gauge gauge;

    public GaugeHandler(Gauge gauge)
    {
        this.gauge = gauge;
    }

    public Task ProcessAsync(int value, CancellationToken cancellationToken) => gauge.RunAsync(value);

    /// <summary>
    /// The items of a chunk run one after another, so each chunk adds at most one to the running
    /// count.
    /// </summary>
    public async Task ProcessAsync(IEnumerable<int> values, CancellationToken cancellationToken)
    {
        foreach (var value in values) await gauge.RunAsync(value);
    }

    /// <summary>
    /// Counting disposals lets the test see how many scoped handler instances the pools created and
    /// released.
    /// </summary>
    public void Dispose() => Interlocked.Increment(ref gauge.DisposedHandlers);
}

/// <summary>
/// Async.Pool.TaskPool, and the older Async.TaskPool.
/// </summary>
public class PoolTests
{
    private static readonly int[] Values = Enumerable.Range(1, 20).ToArray();

    [Fact]
    public async Task PoolProcessesEveryItemWithinTheWorkerLimit()
    {
        var gauge = new Gauge();

        // Twenty values across three workers.
        var result = await TaskPool.RunAsync(Values, 3, gauge.RunAsync);

        Assert.True(result.IsSuccessful);
        Assert.Equal(20, result.SucceedCount);
        Assert.Equal(Values, gauge.Done.OrderBy(v => v));
        // The lower bound is 1 because timing may keep the actual overlap below the limit.
        Assert.InRange(gauge.Most, 1, 3);
    }

    [Fact]
    public async Task PoolProcessesChunksAndDependencyInjectedHandlers()
    {
        var chunks = new System.Collections.Concurrent.ConcurrentBag<int[]>();
        var gauge = new Gauge();
        using var provider = new ServiceCollection().AddSingleton(gauge).AddScoped<GaugeHandler>().BuildServiceProvider();

        // A chunk size of 6 over 20 values gives chunks of 6, 6, 6 and 2, so TotalCount is 4. The
        // delegate only copies each chunk and never touches gauge.
        var chunked = await TaskPool.RunWithChunkAsync(Values, 6, 2, chunk => { chunks.Add(chunk.ToArray()); return Task.CompletedTask; });
        // The handler is resolved through the scope factory.
        var handled = await TaskPool.Process(Values)
            .WithHandler<GaugeHandler>(provider.GetRequiredService<IServiceScopeFactory>())
            .RunAsync(new TaskPoolOptions(4));
        // Chunks of 5 over 20 values give 4 chunks, matching SucceedCount 4.
        var handledInChunks = await TaskPool.ProcessInChunks(Values)
            .WithHandler<GaugeHandler>(provider.GetRequiredService<IServiceScopeFactory>())
            .RunAsync(new TaskPoolWithChunksOptions(5, 2));

        Assert.Equal(4, chunked.TotalCount);
        Assert.Equal(new[] { 2, 6, 6, 6 }, chunks.Select(c => c.Length).OrderBy(n => n));
        Assert.Equal(Values, chunks.SelectMany(c => c).OrderBy(v => v));
        Assert.Equal(20, handled.SucceedCount);
        Assert.Equal(4, handledInChunks.SucceedCount);
        // Each value appears twice, once from the per-item run and once from the chunked handler
        // run.
        Assert.Equal(Values.Concat(Values).OrderBy(v => v), gauge.Done.OrderBy(v => v));
        Assert.InRange(gauge.Most, 1, 4);
        // Expected disposals equal the worker counts, 4 and 2, not the 20 items, so the pools are
        // expected to create one scoped handler per worker.
        Assert.Equal(4 + 2, gauge.DisposedHandlers);
    }

    [Fact]
    public async Task FailureOnErrorStopsThePoolAndThrowsEveryWorkersFailure()
    {
        var processed = 0;
        // Asynchronous continuations keep SetResult from running the other worker's continuation
        // inline on the thread that sets it.
        var bothEntered = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

        // Two workers each take an item, wait until both have entered, and then throw. The default
        // policy is expected to stop the pool, so only items 1 and 2 are ever processed and both
        // failures are thrown together.
        var error = await Assert.ThrowsAsync<AggregateException>(() => TaskPool.RunAsync(Values, 2, async v =>
        {
            if (Interlocked.Increment(ref processed) == 2) bothEntered.SetResult();
            await bothEntered.Task;
            throw new InvalidOperationException($"item {v}");
        }));

        // Flattened in case the failures come nested in inner AggregateExceptions.
        Assert.Equal(new[] { "item 1", "item 2" }, error.Flatten().InnerExceptions.Select(e => e.Message).OrderBy(m => m));
        Assert.Equal(2, processed);
    }

    [Fact]
    public async Task ContinueOnErrorCountsTheFailures()
    {
        var options = new TaskPoolOptions(2, TaskPoolFailPolicy.ContinueOnError, CancellationToken.None);

        // Multiples of 5 in 1 to 20 throw synchronously: 5, 10, 15 and 20. That gives 4 failed and
        // 16 succeeded out of 20, counted rather than thrown under ContinueOnError.
        var result = await TaskPool.RunAsync(Values, options, v => v % 5 == 0 ? throw new InvalidOperationException() : Task.CompletedTask);

        Assert.True(result.HasFailed);
        Assert.Equal((20, 16, 4), (result.TotalCount, result.SucceedCount, result.FailedCount));
    }

    [Fact]
    public async Task CancelledTokenProcessesNothing()
    {
        var processed = 0;

        // The token is already cancelled, so no item should start.
        var result = await TaskPool.RunAsync(Values, 2, new CancellationToken(true), _ => { Interlocked.Increment(ref processed); return Task.CompletedTask; });

        Assert.Equal(0, processed);
        Assert.Equal(0, result.SucceedCount);
        // Not successful even though nothing failed, because the run was cancelled before any item
        // succeeded.
        Assert.False(result.IsSuccessful);
    }

    [Fact]
    public async Task NegativeWorkerCountIsRefused()
    {
        await Assert.ThrowsAsync<ArgumentException>(() => TaskPool.RunAsync(Values, -1, _ => Task.CompletedTask));
    }

    [Fact]
    public async Task OlderPoolVisitsEveryElementOnceWithinItsLimit()
    {
        var gauge = new Gauge();

        // The older generic pool takes the values, the limit and the delegate in its constructor
        // and runs them with an instance RunAsync.
        await new OlderTaskPool(Values, 4, gauge.RunAsync).RunAsync();

        Assert.Equal(Values, gauge.Done.OrderBy(v => v));
        Assert.InRange(gauge.Most, 1, 4);
    }

    [Fact]
    public async Task OlderPoolRunsEveryJobWhenOneFailsAndThrowsItsFailure()
    {
        var ran = new System.Collections.Concurrent.ConcurrentBag<int>();

        // The test expects the numbers 0 to 9 to run, so 10 is the job count. Only job 1 throws,
        // yet every job still runs and the single failure is thrown at the end.
        var error = await Assert.ThrowsAsync<AggregateException>(() => OlderNumberPool.RunAsync(2, 10, async n =>
        {
            await Task.Yield();
            ran.Add(n);
            if (n == 1) throw new InvalidOperationException("number 1");
        }));

        Assert.Equal(Enumerable.Range(0, 10), ran.OrderBy(n => n));
        Assert.Equal("number 1", Assert.Single(error.InnerExceptions).Message);
    }
}
