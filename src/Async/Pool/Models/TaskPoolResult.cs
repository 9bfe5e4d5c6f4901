namespace Cyvatra.Libraries.CSharp.Server.Async.Pool.Models;

/// <summary>
/// IsSuccessful holds when no task failed, so zero tasks counts as success. For example, TotalCount
/// 10 and SucceedCount 7 give FailedCount 3.
/// </summary>
public sealed record TaskPoolResult
{
	/// <summary>
	/// Have successful tasks.
	/// Flag.
	/// </summary>
	public bool IsSuccessful => TotalCount == SucceedCount;

	/// <summary>
	/// Have failed tasks.
	/// Flag.
	/// </summary>
	public bool HasFailed => !IsSuccessful;

	/// <summary>
	/// Total count of tasks.
	/// </summary>
	public int TotalCount { get; init; }

	/// <summary>
	/// Count of succeeded tasks.
	/// </summary>
	public int SucceedCount { get; init; }

	/// <summary>
	/// Count of failed tasks.
	/// </summary>
	public int FailedCount => TotalCount - SucceedCount;
}
