/*
 * Looks up entities keyed by a long ID through a repository built on the injected Entity Framework
 * context, and turns a missing entity into a thrown 404 ApiResponse. Each lookup creates a fresh
 * repository over the same context. The overload taking only an ID routes through the interface to
 * the overload taking a bool and passes false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Abstractions.Db;
using Cyvatra.Libraries.CSharp.Server.Api.Interfaces;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Factory;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Implementations;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces;
using Cyvatra.Libraries.CSharp.Server.Contexts.Tools;
using Microsoft.EntityFrameworkCore;

namespace Cyvatra.Libraries.CSharp.Server.Api.Implementations
{
    public class ApiHelper : IApiHelper
    {
        private readonly Microsoft.EntityFrameworkCore.DbContext context;
        /// <summary>
        /// Holds this instance typed as the interface, because explicitly implemented members can
        /// only be called through an IApiHelper reference; the one-argument CheckAndFindAsync
        /// relies on it to reach its sibling overload.
        /// </summary>
        private readonly IApiHelper self;

        public ApiHelper( Microsoft.EntityFrameworkCore.DbContext context )
        {
            this.context = context;
            self = this;
        }

        /// <summary>
        /// Only tests whether the entity exists and does not return it; absence throws instead of
        /// returning a value, so a normal completion means the ID exists.
        /// </summary>
        async Task IApiHelper.CheckAsync<T>( long id )
        {
            var repository = GetRepository<T>();
            var isExist = await repository.ExistAsync( id );
            if ( !isExist )
            {
                // ApiResponse derives from Exception, so the factory result is thrown directly;
                // for ID 7 it carries status 404 and the reason "<tag> with same ID (#7) not
                // found."
                throw ApiResponsesDynamicFactory.Instance.NotFound<T>( id );
            }
        }

        async Task<T> IApiHelper.CheckAndFindAsync<T>( long id )
        {
            return await self.CheckAndFindAsync<T>( id, false );
        }

        async Task<T> IApiHelper.CheckAndFindAsync<T>( long id,
                                                       bool withIncludes )
        {
            var repository = GetRepository<T>();
            var result = await repository.FindAsync( id, withIncludes );
            return Check( id, result );
        }

        async Task<T> IApiHelper.CheckAndFindAsync<T>( long id,
                                                       Func<IQueryable<T>, IQueryable<T>> includes )
        {
            var repository = GetRepository<T>();
            var result = await repository.FindAsync( id, includes );
            return Check( id, result );
        }

        /// <summary>
        /// Shared by both FindAsync paths: a null result becomes the same not-found exception that
        /// CheckAsync throws, so callers never receive null.
        /// </summary>
        private T Check<T>( long id,
                            T instance )
            where T : class, IDataType<long>
        {
            if (instance == null )
            {
                throw ApiResponsesDynamicFactory.Instance.NotFound<T>( id );
            }

            return instance;
        }

        /// <summary>
        /// A new CrudRepository is built on every call over the shared context, so no repository
        /// object carries over between calls; callers see only the read interface.
        /// </summary>
        private IReadRepository<T> GetRepository<T>()
            where T : class, IDataType<long>
        {
            return new CrudRepository<T>( context );
        }
    }
}
