using System;
using System.Linq.Expressions;


namespace Cyvatra.Libraries.CSharp.Server.FilterExpressionBuilder.ExpressionsSegments
{
	/// <summary>
	/// Выражение фильтрации.
	/// </summary>
	/// <typeparam name="TSource">Тип исходной последовательности.</typeparam>
	public interface IFilteringExpression<TSource>
	{
		/// <summary>
		/// Построить выражение фильтрации.
		/// </summary>
		/// <param name="properties">Хранилище выражений.</param>
		public Expression<Func<TSource, bool>> BuildExpression(PropertiesStorage<TSource> properties);
	}
}
