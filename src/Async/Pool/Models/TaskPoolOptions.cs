using System.Threading;


namespace Cyvatra.Libraries.CSharp.Server.Async.Pool.Models
{

	/// <summary>
	/// TaskPool options.
	/// </summary>
	/// <param name="ConcurrentTasks">How many tasks can be executed simultaneously.</param>
	/// <param name="FailPolicy">Process termination policy if one of the tasks failed.</param>
	/// <param name="CancellationToken">Cancellation token.</param>
	public record TaskPoolOptions
	{
		/// <summary>
		/// Default fail policy.
		/// </summary>
		private const TaskPoolFailPolicy DefaultFailPolicy = TaskPoolFailPolicy.FailureOnError;

		/// <summary>
		/// Every constructor funnels into the three-argument one. Anything not given becomes null
		/// ConcurrentTasks, FailureOnError and a default token.
		/// </summary>
		public TaskPoolOptions() : this(default(int?)) { }

		public TaskPoolOptions(int? concurrentTasks) : this(concurrentTasks, default) { }

		/// <summary>
		/// Here default binds to int?, so ConcurrentTasks is null.
		/// </summary>
		public TaskPoolOptions(CancellationToken cancellationToken) : this(default, cancellationToken) { }

		public TaskPoolOptions(int? concurrentTasks, CancellationToken cancellationToken)
		: this(concurrentTasks, DefaultFailPolicy, cancellationToken) { }

		public TaskPoolOptions(int? concurrentTasks, TaskPoolFailPolicy failPolicy, CancellationToken cancellationToken)
		{
			ConcurrentTasks = concurrentTasks;
			FailPolicy = failPolicy;
			CancellationToken = cancellationToken;
		}

		/// <summary>
		/// Default builds a new instance on each call, so changing one copy through init or with
		/// leaves later calls untouched.
		/// </summary>
		public static TaskPoolOptions Default => new();

		public int? ConcurrentTasks { get; init; }

		public TaskPoolFailPolicy FailPolicy { get; init; }

		public CancellationToken CancellationToken { get; init; }
	}
}
