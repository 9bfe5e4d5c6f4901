using System.Threading;
using System.Threading.Tasks;


namespace Cyvatra.Libraries.CSharp.Server.Async.Pool.Abstractions
{

	/// <summary>
	/// Handler for processing tasks.
	/// </summary>
	/// <typeparam name="TValue">Element type.</typeparam>
	public interface ITaskPoolHandler<TValue>
	{

		/// <summary>
		/// Get task.
		/// </summary>
		/// <param name="value">Element.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <returns>Task.</returns>
		public Task ProcessAsync(TValue value, CancellationToken cancellationToken);
	}

}
