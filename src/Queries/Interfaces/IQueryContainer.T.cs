using Cyvatra.Libraries.CSharp.Server.Queries.Interfaces.Model;


namespace Cyvatra.Libraries.CSharp.Server.Queries.Interfaces
{

	/// <summary>
	/// Контейнер запроса.
	/// </summary>
	/// <typeparam name="T">Тип данных, которые необходимо запросить.</typeparam>
	public interface IQueryContainer<T> : IQueryContainer
	{

		/// <summary>
		/// Сбросить запросы.
		/// </summary>
		public void Reset();

		/// <summary>
		/// Первый запрос данных.
		/// </summary>
		public Query<T> First { get; }

		/// <summary>
		/// Следующий запрос данных.
		/// </summary>
		public Query<T> Next { get; }

	}
}
