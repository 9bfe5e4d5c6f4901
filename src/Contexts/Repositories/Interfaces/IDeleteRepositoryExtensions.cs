using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Abstractions.Db;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces.Models;

namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces
{
    /// <summary>
    ///     Delete repository extensions
    /// </summary>
    public static class IDeleteRepositoryExtensions
    {
        /// <summary>
        ///     Removes entity
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="entity">Entity</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult Delete<T>(this IDeleteRepository<T> repository, T entity)
            where T : class, IDataType<long>
        {
            // A null entity yields an empty result without reaching the repository.
            return entity == null ? DeleteResult.NoDeleted() : Delete(repository, new[] { entity });
        }

        /// <summary>
        ///     Removes collection of entities
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="entities">List of entities</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult Delete<T>(this IDeleteRepository<T> repository, IEnumerable<T> entities)
            where T : class, IDataType<long>
        {
            // Blocks on the async delete; errors arrive wrapped in an AggregateException.
            Task<DeleteResult> task = repository.DeleteAsync(entities);
            return task.Result;
        }

        /// <summary>
        ///     Removes all entities
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult DeleteAll<T>(this IDeleteRepository<T> repository)
            where T : class, IDataType<long>
        {
            Task<DeleteResult> task = repository.DeleteAllAsync();
            return task.Result;
        }

        /// <summary>
        ///     Soft removes entity
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="entity">Entity</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult SoftDelete<T>(this IDeleteRepository<T> repository, T entity)
            where T : class, IDataType<long>
        {
            // A null entity yields an empty result; otherwise only its Id is used.
            return entity == null ? DeleteResult.NoDeleted() : repository.SoftDelete(entity.Id);
        }

        /// <summary>
        ///     Soft removes collection of entities
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="entities">List of entities</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult SoftDelete<T>(this IDeleteRepository<T> repository, IEnumerable<T> entities)
            where T : class, IDataType<long>
        {
            // A null sequence yields an empty result; null items are filtered out below.
            if (entities == null)
            {
                return DeleteResult.NoDeleted();
            }

            // Lazy filter, re-enumerated each time the predicate is evaluated.
            IEnumerable<T> filtered = entities.Where(e => e != null);
            // Matches by entity reference inside a predicate, unlike the async version, which
            // soft-deletes by Id.
            return repository.SoftDelete(e => filtered.Contains(e));
        }

        /// <summary>
        ///     Soft removes all entities
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult SoftDeleteAll<T>(this IDeleteRepository<T> repository)
            where T : class, IDataType<long>
        {
            Task<DeleteResult> task = repository.SoftDeleteAllAsync();
            return task.Result;
        }

        /// <summary>
        ///     Removes entity
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="entity">Entity</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult Remove<T>(this IDeleteRepository<T> repository, T entity)
            where T : class, IDataType<long>
        {
            // Alias kept so Remove and Delete spellings both work.
            return repository.Delete(entity);
        }

        /// <summary>
        ///     Removes
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="id">Entity identifier</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult Remove<T>(this IDeleteRepository<T> repository, long id)
            where T : class, IDataType<long>
        {
            return repository.Delete(id);
        }

        /// <summary>
        ///     Removes collection of entities
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="entities">List of entities</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult Remove<T>(this IDeleteRepository<T> repository, IEnumerable<T> entities)
            where T : class, IDataType<long>
        {
            return repository.Delete(entities);
        }

        /// <summary>
        ///     Removes
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="ids">Entity identifiers</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult Remove<T>(this IDeleteRepository<T> repository, IEnumerable<long> ids)
            where T : class, IDataType<long>
        {
            return repository.Delete(ids);
        }

        /// <summary>
        ///     Removes
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="predicate">Predicate to remove entities</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult Remove<T>(this IDeleteRepository<T> repository, Expression<Func<T, bool>> predicate)
            where T : class, IDataType<long>
        {
            return repository.Delete(predicate);
        }

        /// <summary>
        ///     Removes all entities
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult RemoveAll<T>(this IDeleteRepository<T> repository)
            where T : class, IDataType<long>
        {
            return repository.DeleteAll();
        }

        /// <summary>
        ///     Removes
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="step">Removes items by step</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult RemoveAll<T>(this IDeleteRepository<T> repository, int step)
            where T : class, IDataType<long>
        {
            // Passes step through unchanged; its meaning is defined by the repository.
            return repository.DeleteAll(step);
        }

        /// <summary>
        ///     Soft removes entity
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="entity">Entity</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult SoftRemove<T>(this IDeleteRepository<T> repository, T entity)
            where T : class, IDataType<long>
        {
            return repository.SoftDelete(entity);
        }

        /// <summary>
        ///     Soft removes
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="id">Entity identifier</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult SoftRemove<T>(this IDeleteRepository<T> repository, long id)
            where T : class, IDataType<long>
        {
            return repository.SoftDelete(id);
        }

        /// <summary>
        ///     Soft removes collection of entities
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="entities">List of entities</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult SoftRemove<T>(this IDeleteRepository<T> repository, IEnumerable<T> entities)
            where T : class, IDataType<long>
        {
            return repository.SoftDelete(entities);
        }

        /// <summary>
        ///     Soft removes
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="ids">Entity identifiers</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult SoftRemove<T>(this IDeleteRepository<T> repository, IEnumerable<long> ids)
            where T : class, IDataType<long>
        {
            return repository.SoftDelete(ids);
        }

        /// <summary>
        ///     Soft removes
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="predicate">Predicate to soft remove entities</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult SoftRemove<T>(
            this IDeleteRepository<T> repository,
            Expression<Func<T, bool>> predicate)
            where T : class, IDataType<long>
        {
            return repository.SoftDelete(predicate);
        }

        /// <summary>
        ///     Soft removes all entities
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult SoftRemoveAll<T>(this IDeleteRepository<T> repository)
            where T : class, IDataType<long>
        {
            return repository.SoftDeleteAll();
        }

        /// <summary>
        ///     Soft removes
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="step">Removes items by step</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult SoftRemoveAll<T>(this IDeleteRepository<T> repository, int step)
            where T : class, IDataType<long>
        {
            return repository.SoftDeleteAll(step);
        }

        /// <summary>
        ///     Removes all entities
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult Erase<T>(this IDeleteRepository<T> repository)
            where T : class, IDataType<long>
        {
            // Erase is a further alias over RemoveAll, hard-deleting every row.
            return repository.RemoveAll();
        }

        /// <summary>
        ///     Removes
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="step">Removes items by step</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult Erase<T>(this IDeleteRepository<T> repository, int step)
            where T : class, IDataType<long>
        {
            return repository.RemoveAll(step);
        }

        /// <summary>
        ///     Soft removes all entities
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult SoftErase<T>(this IDeleteRepository<T> repository)
            where T : class, IDataType<long>
        {
            // Soft-deletes every row through SoftRemoveAll.
            return repository.SoftRemoveAll();
        }

        /// <summary>
        ///     Soft removes
        /// </summary>
        /// <param name="repository">Repository</param>
        /// <param name="step">Removes items by step</param>
        /// <typeparam name="T">Entity type</typeparam>
        /// <returns>Result</returns>
        public static DeleteResult SoftErase<T>(this IDeleteRepository<T> repository, int step)
            where T : class, IDataType<long>
        {
            return repository.SoftRemoveAll(step);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.DeleteAsync(T)" />
        /// </summary>
        public static Task<DeleteResult> DeleteAsync<T>(this IDeleteRepository<T> repository, T entity)
            where T : class, IDataType<long>
        {
            // Wraps a null entity too, so the repository receives a one-item array containing
            // null.
            return repository.DeleteAsync(new[] { entity });
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.DeleteAllAsync" />
        /// </summary>
        public static Task<DeleteResult> DeleteAllAsync<T>(this IDeleteRepository<T> repository)
            where T : class, IDataType<long>
        {
            // A predicate that is always true deletes every row of the set.
            return repository.DeleteAsync(_ => true);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.SoftDeleteAsync(T)" />
        /// </summary>
        public static Task<DeleteResult> SoftDeleteAsync<T>(this IDeleteRepository<T> repository, T entity)
            where T : class, IDataType<long>
        {
            // Returns a completed empty result instead of reading Id from null.
            if (entity == null)
            {
                DeleteResult noDeleted = DeleteResult.NoDeleted();
                return Task.FromResult(noDeleted);
            }

            return repository.SoftDeleteAsync(entity.Id);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.SoftDeleteAsync(System.Collections.Generic.IEnumerable{T})" />
        /// </summary>
        public static Task<DeleteResult> SoftDeleteAsync<T>(this IDeleteRepository<T> repository, IEnumerable<T> entities)
            where T : class, IDataType<long>
        {
            if (entities == null)
            {
                DeleteResult noDeleted = DeleteResult.NoDeleted();
                return Task.FromResult(noDeleted);
            }

            // Null items are dropped and the rest reduced to Ids; duplicate Ids are passed as
            // given.
            IEnumerable<long> ids = entities.Where(e => e != null).Select(e => e.Id);
            return repository.SoftDeleteAsync(ids);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.SoftDeleteAllAsync" />
        /// </summary>
        public static Task<DeleteResult> SoftDeleteAllAsync<T>(this IDeleteRepository<T> repository)
            where T : class, IDataType<long>
        {
            // Always-true predicate soft-deletes every row.
            return repository.SoftDeleteAsync(_ => true);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.DeleteAsync(T)" />
        /// </summary>
        public static Task<DeleteResult> RemoveAsync<T>(this IDeleteRepository<T> repository, T entity)
            where T : class, IDataType<long>
        {
            return repository.DeleteAsync(entity);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.DeleteAsync(long)" />
        /// </summary>
        public static Task<DeleteResult> RemoveAsync<T>(this IDeleteRepository<T> repository, long id)
            where T : class, IDataType<long>
        {
            return repository.DeleteAsync(id);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.DeleteAsync(System.Collections.Generic.IEnumerable{T})" />
        /// </summary>
        public static Task<DeleteResult> RemoveAsync<T>(this IDeleteRepository<T> repository, IEnumerable<T> entities)
            where T : class, IDataType<long>
        {
            return repository.DeleteAsync(entities);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.DeleteAsync(System.Collections.Generic.IEnumerable{long})" />
        /// </summary>
        public static Task<DeleteResult> RemoveAsync<T>(this IDeleteRepository<T> repository, IEnumerable<long> ids)
            where T : class, IDataType<long>
        {
            return repository.DeleteAsync(ids);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.DeleteAsync(System.Linq.Expressions.Expression{System.Func{T, bool}})" />
        /// </summary>
        public static Task<DeleteResult> RemoveAsync<T>(
            this IDeleteRepository<T> repository,
            Expression<Func<T, bool>> predicate)
            where T : class, IDataType<long>
        {
            return repository.DeleteAsync(predicate);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.DeleteAllAsync" />
        /// </summary>
        public static Task<DeleteResult> RemoveAllAsync<T>(this IDeleteRepository<T> repository)
            where T : class, IDataType<long>
        {
            return repository.DeleteAllAsync();
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.DeleteAllAsync" />
        /// </summary>
        public static Task<DeleteResult> RemoveAllAsync<T>(this IDeleteRepository<T> repository, int step)
            where T : class, IDataType<long>
        {
            return repository.DeleteAllAsync(step);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.SoftDeleteAsync(T)" />
        /// </summary>
        public static Task<DeleteResult> SoftRemoveAsync<T>(this IDeleteRepository<T> repository, T entity)
            where T : class, IDataType<long>
        {
            return repository.SoftDeleteAsync(entity);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.SoftDeleteAsync(long)" />
        /// </summary>
        public static Task<DeleteResult> SoftRemoveAsync<T>(this IDeleteRepository<T> repository, long id)
            where T : class, IDataType<long>
        {
            return repository.SoftDeleteAsync(id);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.SoftDeleteAsync(System.Collections.Generic.IEnumerable{T})" />
        /// </summary>
        public static Task<DeleteResult> SoftRemoveAsync<T>(this IDeleteRepository<T> repository, IEnumerable<T> entities)
            where T : class, IDataType<long>
        {
            return repository.SoftDeleteAsync(entities);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.SoftDeleteAsync(System.Collections.Generic.IEnumerable{long})" />
        /// </summary>
        public static Task<DeleteResult> SoftRemoveAsync<T>(this IDeleteRepository<T> repository, IEnumerable<long> ids)
            where T : class, IDataType<long>
        {
            return repository.SoftDeleteAsync(ids);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.SoftDeleteAsync(System.Linq.Expressions.Expression{System.Func{T, bool}})" />
        /// </summary>
        public static Task<DeleteResult> SoftRemoveAsync<T>(
            this IDeleteRepository<T> repository,
            Expression<Func<T, bool>> predicate)
            where T : class, IDataType<long>
        {
            return repository.SoftDeleteAsync(predicate);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.SoftDeleteAllAsync" />
        /// </summary>
        public static Task<DeleteResult> SoftRemoveAllAsync<T>(this IDeleteRepository<T> repository)
            where T : class, IDataType<long>
        {
            return repository.SoftDeleteAllAsync();
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.SoftDeleteAllAsync" />
        /// </summary>
        public static Task<DeleteResult> SoftRemoveAllAsync<T>(this IDeleteRepository<T> repository, int step)
            where T : class, IDataType<long>
        {
            return repository.SoftDeleteAllAsync(step);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.RemoveAllAsync" />
        /// </summary>
        public static Task<DeleteResult> EraseAsync<T>(this IDeleteRepository<T> repository)
            where T : class, IDataType<long>
        {
            return repository.RemoveAllAsync();
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.RemoveAllAsync" />
        /// </summary>
        public static Task<DeleteResult> EraseAsync<T>(this IDeleteRepository<T> repository, int step)
            where T : class, IDataType<long>
        {
            return repository.RemoveAllAsync(step);
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.SoftRemoveAllAsync" />
        /// </summary>
        public static Task<DeleteResult> SoftEraseAsync<T>(this IDeleteRepository<T> repository)
            where T : class, IDataType<long>
        {
            return repository.SoftRemoveAllAsync();
        }

        /// <summary>
        ///     <see cref="IDeleteRepository{T}.SoftRemoveAllAsync" />
        /// </summary>
        public static Task<DeleteResult> SoftEraseAsync<T>(this IDeleteRepository<T> repository, int step)
            where T : class, IDataType<long>
        {
            return repository.SoftRemoveAllAsync(step);
        }
    }
}
