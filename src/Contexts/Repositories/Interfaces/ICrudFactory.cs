using Cyvatra.Libraries.CSharp.Abstractions.Db;
using Microsoft.EntityFrameworkCore;


namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces
{

	/// <summary>
	/// Фабрика репозиториев для модифицирующих операций.
	/// </summary>
	public interface ICrudFactory
	{

		/// <summary>
		/// Контекст.
		/// </summary>
		public DbContext Context { get; }

		/// <summary>
		/// Получить репозиторий.
		/// </summary>
		/// <typeparam name="TEntity">Тип сущности.</typeparam>
		public ICrudRepository<TEntity> Get<TEntity>() where TEntity : class, IDataType<long>;

		/// <summary>
		/// Получить репозиторий с указанным контекстом.
		/// </summary>
		/// <typeparam name="TEntity">Тип сущности.</typeparam>
		/// <param name="context">Контекст.</param>
		public ICrudRepository<TEntity> Get<TEntity>(DbContext context) where TEntity : class, IDataType<long>;

		/// <summary>
		/// Получить репозиторий для операций чтения.
		/// </summary>
		/// <typeparam name="TEntity">Тип сущности.</typeparam>
		public IReadRepository<TEntity> GetRead<TEntity>() where TEntity : class, IDataType<long>;

		/// <summary>
		/// Получить репозиторий для операций чтения с указанным контекстом.
		/// </summary>
		/// <typeparam name="TEntity">Тип сущности.</typeparam>
		/// <param name="context">Контекст.</param>
		public IReadRepository<TEntity> GetRead<TEntity>(DbContext context) where TEntity : class, IDataType<long>;
	}

}
