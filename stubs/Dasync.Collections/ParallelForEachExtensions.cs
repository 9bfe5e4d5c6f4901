// Stand-in for the AsyncEnumerator package (namespace Dasync.Collections), which the package
// registry does not serve. Only the member the library calls is here; it hands on to
// Parallel.ForEachAsync.
namespace Dasync.Collections;

public static class ParallelForEachExtensions
{
    /// <summary>
    /// Runs the body for every item, with at most maxDegreeOfParallelism bodies at once.
    /// </summary>
    public static Task ParallelForEachAsync<T>(this IEnumerable<T> collection, Func<T, Task> asyncItemAction, int maxDegreeOfParallelism)
        => Parallel.ForEachAsync(
            collection,
            new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism },
            async (item, _) => await asyncItemAction(item));
}
