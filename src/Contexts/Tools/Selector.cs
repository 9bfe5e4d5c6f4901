/*
 * Builds a read-only query step by step: callers chain includes, filters, sort keys and paging,
 * then Build puts them together on an untracked copy of the source query. Build applies the
 * includes first, then the filters, the ordering, Skip and finally Take. Count and CountAsync
 * reuse only the filters and paging, so includes and ordering never affect the count.
 */
using System.Linq.Expressions;

using Microsoft.EntityFrameworkCore;



namespace Cyvatra.Libraries.CSharp.Server.Contexts.Tools;



public class Selector<TType> where TType : class
{


    private readonly IQueryable<TType>                                  query;
    private readonly List<Func<IQueryable<TType>, IQueryable<TType>>>  properties;
    private readonly List<Func<IQueryable<TType>, IQueryable<TType>>>  filters;
    private readonly OrderBySelectorsContainer<TType>                   orderByContainer;

    /// <summary>
    /// Only the last Skip and the last Take call take effect, since each call overwrites the stored
    /// value. A null value means no limit.
    /// </summary>
    private int?    take = null;
    private int?    skip = null;



    public Selector(IQueryable<TType> query)
    {
        // The no-tracking query is the base for both Build and CountAsync, so the context does not
        // track their results.
        this.query       = query.AsNoTracking();
        properties       = new List<Func<IQueryable<TType>, IQueryable<TType>>>();
        filters          = new List<Func<IQueryable<TType>, IQueryable<TType>>>();
        orderByContainer = new OrderBySelectorsContainer<TType>();
    }


    
    public Selector<TType> Include<TProperty>(Expression<Func<TType, TProperty>> expression)
    {
        properties.Add(q => q.Include(expression));
        return this;
    }

    public Selector<TType> Where(Expression<Func<TType, bool>> expression)
    {
        filters.Add(q => q.Where(expression));
        return this;
    }

    public Selector<TType> OrderBy<TProperty>(Expression<Func<TType, TProperty>> expression)
    {
        orderByContainer.OrderBy(expression);
        return this;
    }

    public Selector<TType> OrderByDescending<TProperty>(Expression<Func<TType, TProperty>> expression)
    {
        orderByContainer.OrderByDescending(expression);
        return this;
    }

    public Selector<TType> Skip(int skip)
    { 
        this.skip = skip;
        return this;
    }    

    public Selector<TType> Take(int take)
    { 
        this.take = take;
        return this;
    }



    public IQueryable<TType> Build()
    {
        IQueryable<TType> totalQuery = query;

        foreach (Func<IQueryable<TType>, IQueryable<TType>> transformator in properties)
            totalQuery = transformator(totalQuery);

        foreach (Func<IQueryable<TType>, IQueryable<TType>> filter in filters)
            totalQuery = filter(totalQuery);

        if (orderByContainer.Any)
            totalQuery = totalQuery.OrderBy(orderByContainer);

        // Skip runs before Take, so Skip(20).Take(10) yields matching rows 21 to 30.
        if (skip is not null)
            totalQuery = totalQuery.Skip(skip.Value);

        if (take is not null)
            totalQuery = totalQuery.Take(take.Value);

        return totalQuery;
    }

    public int Count(bool ignoreTake, bool ignoreSkip)
    {
        // Blocks the calling thread on CountAsync until the count arrives.
        return CountAsync(ignoreTake, ignoreSkip).Result;
    }

    public Task<int> CountAsync(bool ignoreTake, bool ignoreSkip)
    {
        IQueryable<TType> totalQuery = query;

        foreach (Func<IQueryable<TType>, IQueryable<TType>> filter in filters)
            totalQuery = filter(totalQuery);

        // With 45 matching rows, skip 40 and take 10, the count is 5. Ignoring only take also
        // gives 5, ignoring only skip gives 10, and ignoring both gives 45.
        if (skip is not null && !ignoreSkip)
            totalQuery = totalQuery.Skip(skip.Value);

        if (take is not null && !ignoreTake)
            totalQuery = totalQuery.Take(take.Value);

        return totalQuery.CountAsync();
    }


}
