/*
 * Declares lookups for entities keyed by a long ID: one method only verifies existence, and three
 * overloads return the entity, differing in whether related data is requested by a flag or by a
 * caller-supplied query transform. The shown implementation signals absence by throwing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Abstractions.Db;
using Cyvatra.Libraries.CSharp.Server.Contexts.Tools;

namespace Cyvatra.Libraries.CSharp.Server.Api.Interfaces
{
    /// <summary>
    /// API Is a Helper interface.
    /// </summary>
    public interface IApiHelper
    {

        Task CheckAsync<T>( long id )
            where T : class,
                      IDataType<long>;


        Task<T> CheckAndFindAsync<T>( long id )
            where T : class,
                      IDataType<long>;

        Task<T> CheckAndFindAsync<T>( long id,
                                      bool withIncludes )
            where T : class,
                      IDataType<long>;


        Task<T> CheckAndFindAsync<T>( long id,
                                      Func<IQueryable<T>, IQueryable<T>> includes )
            where T : class,
                      IDataType<long>;
    }
}
