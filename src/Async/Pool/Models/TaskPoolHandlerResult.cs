namespace Cyvatra.Libraries.CSharp.Server.Async.Pool.Models
{
	/// <summary>
	/// Handle result.
	/// </summary>
	internal sealed record TaskPoolHandlerResult
	{
		/// <summary>
		/// Whether all processes are successful.
		/// </summary>
		internal bool IsSuccessful { get; init; }

		/// <summary>
		/// Total processes count.
		/// </summary>
		internal int TotalCount { get; init; }

		/// <summary>
		/// Count of successful process.
		/// </summary>
		internal int SucceedCount { get; init; }
	}

}
