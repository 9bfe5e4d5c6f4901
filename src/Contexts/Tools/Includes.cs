/*
 * Describes which navigation properties a query should eager-load and applies that choice to an
 * IQueryable. A caller builds it from a bool, from a whole-query lambda or from chained Include
 * calls, often through the implicit conversions. Apply then receives the caller's default include
 * lambda.
 */
using System.Linq.Expressions;

using Microsoft.EntityFrameworkCore;



namespace Cyvatra.Libraries.CSharp.Server.Contexts.Tools;



public class Includes<T> where T : class
{

    private readonly bool                                   defaultIncludes;
    private readonly List<Expression<Func<T, object>>>     manualIncludes;
    private readonly Func<IQueryable<T>, IQueryable<T>>?    bulkIncludes;


    public Includes()
    {
        defaultIncludes = false;
        manualIncludes  = new List<Expression<Func<T, object>>>();
        bulkIncludes    = null;
    }

    public Includes(bool withIncludes) : this()
    {
        defaultIncludes = withIncludes;
    }

    public Includes(Func<IQueryable<T>, IQueryable<T>> includes) : this()
    {
        bulkIncludes = includes;
    }


    public Includes<T> Include(Expression<Func<T, object>> include)
    {
        manualIncludes.Add(include);
        return this;
    }



    public IQueryable<T> Apply(IQueryable<T> query, Func<IQueryable<T>, IQueryable<T>>? @default)
    {
        // When built from true, only the default lambda sets the includes, and any bulk lambda or
        // manual includes are skipped. A null default leaves the query unchanged.
        if (defaultIncludes)
            return @default?.Invoke(query) ?? query;


        if (bulkIncludes is not null)
            query = bulkIncludes(query);


        foreach (Expression<Func<T, object>> include in manualIncludes)
            query = query.Include(include);


        return query;
    }



    public static implicit operator Includes<T>(bool withIncludes)
    {
        return new Includes<T>(withIncludes);
    }

    public static implicit operator Includes<T>(Func<IQueryable<T>, IQueryable<T>> includes)
    {
        return new Includes<T>(includes);
    }


}
