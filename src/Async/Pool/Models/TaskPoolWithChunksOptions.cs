/*
 * Extends the pool options with a chunk size. Each constructor chains to the parameterless one,
 * which runs the base parameterless constructor (null ConcurrentTasks, FailureOnError, default
 * token) and sets ChunkSize to 1, then overwrites chosen values.
 */
using System.Threading;


namespace Cyvatra.Libraries.CSharp.Server.Async.Pool.Models
{
	/// <summary>
	/// TaskPool options.
	/// </summary>
	/// <param name="ChunkSize">Chunk size.</param>
	public sealed record TaskPoolWithChunksOptions : TaskPoolOptions
	{
		public TaskPoolWithChunksOptions() { ChunkSize = 1; }

		public TaskPoolWithChunksOptions(int chunkSize) : this() { ChunkSize = chunkSize; }

		public TaskPoolWithChunksOptions
		(
			int chunkSize,
			int? concurrentTasks
		)
		: this(chunkSize) { ConcurrentTasks = concurrentTasks; }

		/// <summary>
		/// FailPolicy keeps the FailureOnError default here.
		/// </summary>
		public TaskPoolWithChunksOptions
		(
			int chunkSize,
			int? concurrentTasks,
			CancellationToken cancellationToken
		)
		: this(chunkSize)
		{
			ConcurrentTasks = concurrentTasks;
			CancellationToken = cancellationToken;
		}

		/// <summary>
		/// Copies every base setting from options, so only ChunkSize differs.
		/// </summary>
		public TaskPoolWithChunksOptions
		(
			int chunkSize,
			TaskPoolOptions options
		)
		: this(chunkSize)
		{
			ConcurrentTasks = options.ConcurrentTasks;
			FailPolicy = options.FailPolicy;
			CancellationToken = options.CancellationToken;
		}

		public int ChunkSize { get; init; }

	}

}
