using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Abstractions.Db;

namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces
{
    /// <summary>
    ///     Reader repository extensions
    /// </summary>
    public static class IReadRepositoryExtensions
    {
        /// <summary>
        ///     Is not exist user
        /// </summary>
        /// <param name="repository">Reader repository</param>
        /// <param name="id">Identifier</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>True if entity is not exist otherwise false</returns>
        public static bool IsNotExist<T>(this IReadRepository<T> repository, long id)
            where T : class, IDataType<long>
        {
            // Delegates to Exist, so both answers cost the same single existence check.
            bool exist = repository.Exist(id);
            return !exist;
        }

        /// <summary>
        ///     Is not exist user
        /// </summary>
        /// <param name="repository">Reader repository</param>
        /// <param name="id">Identifier</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>True if entity is not exist otherwise false</returns>
        public static async Task<bool> IsNotExistAsync<T>(this IReadRepository<T> repository, long id)
            where T : class, IDataType<long>
        {
            // Awaited so the negation applies to the result, not the task.
            bool exist = await repository.ExistAsync(id);
            return !exist;
        }
    }
}
