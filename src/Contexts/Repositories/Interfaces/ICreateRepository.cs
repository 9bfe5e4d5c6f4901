using Cyvatra.Libraries.CSharp.Abstractions.Db;
using Cyvatra.Libraries.CSharp.Updates.Adapters.Results;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces
{

	/// <summary>
	/// Entities must carry a long key through IDataType&lt;long&gt;. Context comes from
	/// IRawRepository. Every Add overload returns UpdateResult values, and the batch overloads
	/// return a sequence of them.
	/// </summary>
	public interface ICreateRepository<T> : IRawRepository where T : IDataType<long>
	{

		#region Методы

		/// <summary>
		/// Добавить запись.
		/// </summary>
		/// <param name="entity">Сущность.</param>
		public UpdateResult<T> Add(T entity);

		/// <summary>
		/// Добавить записи.
		/// </summary>
		/// <param name="entities">Сущности.</param>
		public IEnumerable<UpdateResult<T>> Add(IEnumerable<T> entities);

		/// <summary>
		/// Добавить запись.
		/// </summary>
		/// <param name="entity">Сущность.</param>
		public Task<UpdateResult<T>> AddAsync(T entity);

		/// <summary>
		/// Добавить записи.
		/// </summary>
		/// <param name="entities">Сущности.</param>
		public Task<IEnumerable<UpdateResult<T>>> AddAsync(IEnumerable<T> entities);

		#endregion
	}

}
