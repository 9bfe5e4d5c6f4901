using System;


namespace Cyvatra.Libraries.CSharp.Server.Queries.Interfaces
{
	/// <summary>
	/// This is the non-generic part shared by every IQueryContainer&lt;T&gt;. It exposes only the
	/// Id and expiration time.
	/// </summary>
	public interface IQueryContainer
	{
		/// <summary>
		/// Идентификатор.
		/// </summary>
		public Guid Id { get; }

		/// <summary>
		/// Время истечения запроса.
		/// </summary>
		public DateTime ExpirationTime { get; }
	}
}
