/*
 * Applies a sequence of sort keys to a query, and each key carries its own direction. The first
 * selector starts the ordering with OrderBy or OrderByDescending. Every later selector extends it
 * with ThenBy or ThenByDescending, so a key's position in the list sets its sort priority.
 */
using System.Linq.Expressions;

using Cyvatra.Libraries.CSharp.Server.Contexts.Tools.Abstractions;



namespace Cyvatra.Libraries.CSharp.Server.Contexts.Tools;



public static class OrderBySelectorExtensions
{


    public static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> query, IOrderBySelector<T> selector)
    {
        return selector.OrderBy(query);
    }

    public static IOrderedQueryable<T> OrderBy<T>(this IOrderedQueryable<T> query, IOrderBySelector<T> selector)
    {
        return selector.ThenOrderBy(query);
    }


    public static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> query, IEnumerable<IOrderBySelector<T>> selectors)
    {
        // An empty sequence throws ArgumentException, since there is no first key to start an
        // ordered query.
        if (!selectors.Any())
            throw new ArgumentException("Not pass any selectors for ordering.", nameof(selectors));

        IOrderBySelector<T>   first = selectors.First();

        IOrderedQueryable<T> result = OrderBy(query, first);

        foreach (IOrderBySelector<T> selector in selectors.Skip(1))
            result = OrderBy(result, selector);

        return result;
    }



}



internal class OrderBySelector<T, TKey> : IOrderBySelector<T>
{


    private readonly Expression<Func<T, TKey>>  keySelector;
    private readonly bool                       orderByAscending;


    internal OrderBySelector(Expression<Func<T, TKey>> keySelector, bool orderByAscending)
    {
        this.keySelector     = keySelector;
        this.orderByAscending = orderByAscending;
    }



    IOrderedQueryable<T> IOrderBySelector<T>.OrderBy(IQueryable<T> query) 
    { 
        if (orderByAscending)
            return query.OrderBy(keySelector); 

        return query.OrderByDescending(keySelector);
    }

    IOrderedQueryable<T> IOrderBySelector<T>.ThenOrderBy(IOrderedQueryable<T> query)
    {
        if (orderByAscending)
            return query.ThenBy(keySelector);

        return query.ThenByDescending(keySelector);
    }



}
