/*
 * Lets an Includes<T> be applied inline in a LINQ chain and passes the caller's default include
 * lambda on to Apply.
 */
namespace Cyvatra.Libraries.CSharp.Server.Contexts.Tools;



public static class IncludesExtension
{


    public static IQueryable<T> Include<T>(this IQueryable<T> query, Includes<T> includes, Func<IQueryable<T>, IQueryable<T>>? defaultIncludes) where T : class
    {
        return includes.Apply(query, defaultIncludes);
    }


}
