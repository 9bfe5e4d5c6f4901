using System.Linq;


namespace Cyvatra.Libraries.CSharp.Server.Contexts.Tools.Abstractions
{

	/// <summary>
	/// Описатель принципа сортировкм данных.
	/// </summary>
	/// <typeparam name="T">Тип данных.</typeparam>
	public interface IOrderBySelector<T>
	{
		/// <summary>
		/// Сортировать данные.
		/// </summary>
		/// <param name="query">Запрос данных.</param>
		public IOrderedQueryable<T> OrderBy(IQueryable<T> query);

		/// <summary>
		/// Вторичная сортировка данных.
		/// </summary>
		/// <param name="query">Запрос данных.</param>
		public IOrderedQueryable<T> ThenOrderBy(IOrderedQueryable<T> query);
	}
}
