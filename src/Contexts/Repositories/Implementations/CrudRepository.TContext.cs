/*
 * Lets a repository name its context type, TContext, while all data work stays in the base
 * CrudRepository over that context.
 */
using Microsoft.EntityFrameworkCore;

namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Implementations
{
    public class CrudRepository<TEntity, TContext> : CrudRepository<TEntity> 
        where TEntity : class, Abstractions.Db.IDataType<long>
        where TContext : DbContext
    {
        public CrudRepository(TContext context) : base(context)
        {
        }
    }
}
