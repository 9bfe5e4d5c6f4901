using System.Text;

namespace Cyvatra.Libraries.CSharp.Server.Async.Pool.Models;

/// <summary>
/// Use this in place of TaskPoolOptions to avoid the possibility of excessive memory consumption when using TaskPool to process large IEnumerable/IAsyncEnumerable
/// <para>Takes the source enumerable and breaks it up into chunks/batches of the specified size (e.g. 1,000). Then processes the results one chunk a time through the TaskPool.</para>
/// </summary>
public sealed record TaskPoolWithChunkOptions : TaskPoolOptions
{
    /// <summary>
    /// Default constructor
    /// </summary>
    public TaskPoolWithChunkOptions() => ChunkSize = 1;
    
    /// <summary>
    /// Chaining to this() sets ChunkSize to 1 first, then the given value replaces it as is. Zero
    /// or negative sizes are stored unchanged.
    /// </summary>
    public TaskPoolWithChunkOptions(int chunkSize)
        : this() => ChunkSize = chunkSize;
    
    public TaskPoolWithChunkOptions(int chunkSize, int? concurrentTasks)
        : this(chunkSize) =>
        ConcurrentTasks = concurrentTasks;
    
    public TaskPoolWithChunkOptions(int chunkSize, int? concurrentTasks, CancellationToken cancellationToken)
        : this(chunkSize)
    {
        ConcurrentTasks = concurrentTasks;
        CancellationToken = cancellationToken;
    }

    /// <summary>
    /// Helper constructor to make using TaskPool with existing TaskPoolOptions clearer in intent
    /// </summary>
    public TaskPoolWithChunkOptions(int chunkSize, TaskPoolOptions options)
        : this(chunkSize)
    {
        // Only these three settings are copied from the given options. ChunkSize comes from the
        // separate argument.
        ConcurrentTasks = options.ConcurrentTasks;
        FailPolicy = options.FailPolicy;
        CancellationToken = options.CancellationToken;
    }

    /// <summary>
    /// This is 1 unless a constructor or an object initializer sets it.
    /// </summary>
    public int ChunkSize { get; init; }

    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append(nameof(TaskPoolWithChunkOptions));
        builder.Append(" { ");
        // This follows the record format "TaskPoolWithChunkOptions { ... }" so the base settings
        // and ChunkSize appear in one line.
        if (PrintMembers(builder)) builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }

    /// <inheritdoc />
    protected override bool PrintMembers(StringBuilder builder)
    {
        // A separator goes in only when the base printed members, so the output reads
        // "ConcurrentTasks = 4, ChunkSize = 1000" with no comma before ChunkSize when the base
        // printed nothing.
        if (base.PrintMembers(builder)) builder.Append(", ");
        builder.Append(nameof(ChunkSize));
        builder.Append(" = ");
        builder.Append(ChunkSize.ToString());
        // This always returns true because ChunkSize is always printed, which makes ToString add a
        // space before the closing brace.
        return true;
    }

    /// <inheritdoc />
    public override int GetHashCode() => (base.GetHashCode() * -1521134295) + EqualityComparer<int>.Default.GetHashCode(ChunkSize);

    /// <inheritdoc />
    public bool Equals(TaskPoolWithChunkOptions? other) => ReferenceEquals(this, other) ||
                                                           (base.Equals(other) && EqualityComparer<int>.Default.Equals(ChunkSize, other.ChunkSize));
}
