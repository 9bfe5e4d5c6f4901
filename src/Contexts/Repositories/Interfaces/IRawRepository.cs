using Microsoft.EntityFrameworkCore;


namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces
{
	/// <summary>
	/// Репозиторий для операций работы с БД.
	/// </summary>
	public interface IRawRepository
	{
		/// <summary>
		/// Контекст.
		/// </summary>
		public DbContext Context { get; }
	}
}
