// Stand-in for the AsyncEnumerator package (namespace Dasync.Collections), which the package
// registry does not serve. Only the member the library calls is here; it hands on to
// Parallel.ForEachAsync.
namespace Dasync.Collections;

public static class ParallelForEachExtensions
{
    /// <summary>
    /// Runs the body for every item, with at most maxDegreeOfParallelism bodies at once; a failing
    /// body does not stop the others, and all failures are thrown together once every body ended.
    /// </summary>
    public static async Task ParallelForEachAsync<T>(this IEnumerable<T> collection, Func<T, Task> asyncItemAction, int maxDegreeOfParallelism)
    {
        var failures = new System.Collections.Concurrent.ConcurrentQueue<Exception>();
        await Parallel.ForEachAsync(
            collection,
            new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism },
            async (item, _) =>
            {
                try { await asyncItemAction(item); }
                catch (Exception exception) { failures.Enqueue(exception); }
            });
        if (!failures.IsEmpty) { throw new AggregateException(failures); }
    }
}
