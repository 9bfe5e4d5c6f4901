using Cyvatra.Libraries.CSharp.Server.Queries.Interfaces.Model;
using System;
using System.Collections.Generic;

namespace Cyvatra.Libraries.CSharp.Server.Queries.Interfaces
{

	/// <summary>
	/// Контейнер запросов.
	/// </summary>
	public interface IQueriesStorage
	{
		/// <summary>
		/// Добавить запрос на данные.
		/// </summary>
		/// <remarks>
		/// Если событие с указанным идентификатором существует - акутализирует его.
		/// </remarks>
		/// <param name="elements">Элементы.</param>
		/// <param name="elementsPerSelect">Количество элементов на запрос.</param>
		public IQueryContainer<T> Add<T>(IEnumerable<T> elements, int elementsPerSelect);

		/// <summary>
		/// Найти запрос по идентификатору.
		/// </summary>
		/// <param name="id">Идентификатор.</param>
		public IQueryContainer<T> Find<T>(string id);

		/// <summary>
		/// Найти запрос по идентификатору.
		/// </summary>
		/// <param name="id">Идентификатор.</param>
		public IQueryContainer<T> Find<T>(Guid id);

		/// <summary>
		/// Очистить просроченные запросы.
		/// </summary>
		public void ClearExpired();
	}

}
