/*
 * Makes CrudRepository read-only in practice by overriding PrepareQuery so that queries use
 * AsNoTracking.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Db;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Implementations
{
    internal class ReadRepository<T> : CrudRepository<T>, IReadRepository<T>, IRawRepository
        where T : class, IDataType<long>
    {

        public ReadRepository(DbContext context) : base(context)
        {

        }

        protected override IQueryable<T> PrepareQuery(IQueryable<T> query)
        {
            // Untracked entities are ignored by SaveChanges, so edits to them are not persisted
            // unless they are attached again.
            return query.AsNoTracking();
        }

    }
}
