using Cyvatra.Libraries.CSharp.Abstractions.Db;
using Microsoft.EntityFrameworkCore;


namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces
{

	/// <summary>
	/// Фабрика репозиториев для операций с БД.
	/// </summary>
	public interface IReadFactory
	{
		/// <summary>
		/// Контекст.
		/// </summary>
		public DbContext Context { get; }

		/// <summary>
		/// Получить репозиторий.
		/// </summary>
		/// <typeparam name="TEntity">Тип сущности.</typeparam>
		public IReadRepository<TEntity> Get<TEntity>() where TEntity : class, IDataType<long>;

		/// <summary>
		/// Получить репозиторий с указанным контекстом.
		/// </summary>
		/// <typeparam name="TEntity">Тип сущности.</typeparam>
		/// <param name="context">Контекст.</param>
		public IReadRepository<TEntity> Get<TEntity>(DbContext context) where TEntity : class, IDataType<long>;
	}

}
