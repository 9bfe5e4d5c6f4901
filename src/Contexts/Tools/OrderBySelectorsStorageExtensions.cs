/*
 * Orders a query by a container's keys; an empty container throws ArgumentException.
 */
namespace Cyvatra.Libraries.CSharp.Server.Contexts.Tools;



public static class OrderBySelectorsStorageExtensions
{


    public static IOrderedQueryable<T> OrderBy<T>(this IQueryable<T> query, OrderBySelectorsContainer<T> storage)
    {
        return query.OrderBy(storage.Build());
    }


}
