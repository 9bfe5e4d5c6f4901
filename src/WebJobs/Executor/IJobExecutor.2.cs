using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Server.WebJobs.Interfaces;

namespace Cyvatra.Libraries.CSharp.Server.WebJobs.Executor
{
	/// <summary>
	/// Изполняющий для фоновых задач.
	/// </summary>
	public interface IJobExecutor
	{
		/// <summary>
		/// Была ли выполнена задача.
		/// </summary>
		/// <param name="job">Фоновая задача.</param>
		public bool IsExecuted(IWebJob job);

		/// <summary>
		/// Исполнить фоновую задачу.
		/// </summary>
		/// <param name="job">Фоновая задача.</param>
		/// <param name="waitPrevious">Подождать завершения предыдущих задач.</param>
		public Task<bool> ExecuteAsync(IWebJob job, bool waitPrevious = false);
	}
}
