namespace Cyvatra.Libraries.CSharp.Extensions;

public static class EnumerableExtend
{
    /// <summary>
    /// Splits the sequence into chunks of the given size; the last one may be shorter.
    /// </summary>
    public static IEnumerable<IEnumerable<T>> ChunkBy<T>(this IEnumerable<T> source, int size) => source.Chunk(size);

    /// <summary>
    /// With replace, a repeated key takes the later value; without it, a repeated key throws.
    /// </summary>
    public static SortedDictionary<TKey, TValue> ToSortedDictionary<TSource, TKey, TValue>(
        this IEnumerable<TSource> source,
        Func<TSource, TKey> keySelector,
        Func<TSource, TValue> valueSelector,
        bool replace)
    {
        var result = new SortedDictionary<TKey, TValue>();
        foreach (var item in source)
        {
            if (replace)
                result[keySelector(item)] = valueSelector(item);
            else
                result.Add(keySelector(item), valueSelector(item));
        }

        return result;
    }
}
