using Cyvatra.Libraries.CSharp.Abstractions.Db;


namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces
{
	/// <summary>
	/// Репозиторий для создания, чтения, изменения и удаления записей.
	/// </summary>
	public interface ICrudRepository<T> : ICreateRepository<T>, IReadRepository<T>, IUpdateRepository<T>, IDeleteRepository<T>
		where T : class, IDataType<long>
	{
	}
}
