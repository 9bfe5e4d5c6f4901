using System.Threading.Tasks;


namespace Cyvatra.Libraries.CSharp.Server.WebJobs.Interfaces
{

	/// <summary>
	/// A job reports its outcome through the bool returned by Execute.
	/// </summary>
	public interface IWebJob
	{
		/// <summary>
		/// Name.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Execute job.
		/// </summary>
		public Task<bool> Execute();
	}

}
