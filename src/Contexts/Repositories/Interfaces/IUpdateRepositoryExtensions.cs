/*
 * Extension methods that let a caller update a stored entity by handing over the entity object
 * instead of its Id. Each overload checks the entity for null and then forwards entity.Id, with
 * every other argument unchanged, to the repository's matching Id-based Update or UpdateAsync
 * overload. Only the Id is read from the passed entity. A null entity never reaches the
 * repository: it yields a NotUpdated result holding null, and the async forms wrap that result in
 * an already completed task.
 */
using Cyvatra.Libraries.CSharp.Abstractions.Db;
using Cyvatra.Libraries.CSharp.Updates.Adapters.Results;
using Cyvatra.Libraries.CSharp.Updates.Partial.Abstractions;
using Cyvatra.Libraries.CSharp.Updates.Partial.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces
{
    public static class IUpdateRepositoryExtensions
    {
        public static UpdateResult<T> Update<T>(
            this IUpdateRepository<T> repository,
            T entity,
            Action<T> patch)
            where T : class, IDataType<long>
        {
            // A missing entity gives a not-updated result instead of an exception, so passing the
            // outcome of a lookup that found nothing is allowed.
            if (entity is null)
            {
                return UpdateResult.NotUpdated<T>(null);
            }

            return repository.Update(entity.Id, patch);
        }

        /// <summary>
        /// Here the patch delegate returns its own UpdateResult&lt;T&gt;, and this overload hands
        /// it to the repository untouched.
        /// </summary>
        public static UpdateResult<T> Update<T>(
            this IUpdateRepository<T> repository,
            T entity,
            Func<T, UpdateResult<T>> patch)
            where T : class, IDataType<long>
        {
            if (entity is null)
            {
                return UpdateResult.NotUpdated<T>(null);
            }

            return repository.Update(entity.Id, patch);
        }

        /// <summary>
        /// The withIncludes flag is passed through as given; this method does not interpret it.
        /// </summary>
        public static UpdateResult<T> Update<T>(
            this IUpdateRepository<T> repository,
            T entity,
            bool withIncludes,
            Action<T> patch)
            where T : class, IDataType<long>
        {
            if (entity is null)
            {
                return UpdateResult.NotUpdated<T>(null);
            }

            return repository.Update(entity.Id, withIncludes, patch);
        }

        /// <summary>
        /// The includes function receives and returns an IQueryable&lt;T&gt;, and is forwarded
        /// without being invoked here.
        /// </summary>
        public static UpdateResult<T> Update<T>(
            this IUpdateRepository<T> repository,
            T entity,
            Func<IQueryable<T>, IQueryable<T>> includes,
            Action<T> patch)
            where T : class, IDataType<long>
        {
            if (entity is null)
            {
                return UpdateResult.NotUpdated<T>(null);
            }

            return repository.Update(entity.Id, includes, patch);
        }

        public static UpdateResult<T> Update<T>(
            this IUpdateRepository<T> repository,
            T entity,
            IEnumerable<IUpdateContainer> updates)
            where T : class, IDataType<long>
        {
            if (entity is null)
            {
                return UpdateResult.NotUpdated<T>(null);
            }

            // Only this overload and its async twin check the update list for null. A null list
            // gives NotUpdated carrying the entity, unlike the missing-entity case whose result
            // carries null, so callers can tell the two apart.
            if (updates is null)
            {
                return UpdateResult.NotUpdated(entity);
            }

            return repository.Update(entity.Id, updates);
        }

        /// <summary>
        /// Unlike the overload above, a null updates list or null bindings are not intercepted here
        /// and go straight to the repository.
        /// </summary>
        public static UpdateResult<T> Update<T>(
            this IUpdateRepository<T> repository,
            T entity,
            IEnumerable<IUpdateContainer> updates,
            PropertyBindings<T> bindings)
            where T : class, IDataType<long>
        {
            if (entity is null)
            {
                return UpdateResult.NotUpdated<T>(null);
            }

            return repository.Update(entity.Id, updates, bindings);
        }

        public static Task<UpdateResult<T>> UpdateAsync<T>(
            this IUpdateRepository<T> repository,
            T entity,
            Action<T> patch)
            where T : class, IDataType<long>
        {
            if (entity == null)
            {
                // The null case does no awaiting or repository work; Task.FromResult gives an
                // already completed task holding the NotUpdated result.
                var result = UpdateResult.NotUpdated<T>(null);
                return Task.FromResult(result);
            }

            // The repository's task is returned directly rather than awaited. With no async state
            // machine, an exception the repository throws before returning its task surfaces at
            // this call, not when the task is awaited.
            return repository.UpdateAsync(entity.Id, patch);
        }

        public static Task<UpdateResult<T>> UpdateAsync<T>(
            this IUpdateRepository<T> repository,
            T entity,
            Func<T, UpdateResult<T>> patch)
            where T : class, IDataType<long>
        {
            if (entity is null)
            {
                var result = UpdateResult.NotUpdated<T>(null);
                return Task.FromResult(result);
            }

            return repository.UpdateAsync(entity.Id, patch);
        }

        public static Task<UpdateResult<T>> UpdateAsync<T>(
            this IUpdateRepository<T> repository,
            T entity,
            bool withIncludes,
            Action<T> patch)
            where T : class, IDataType<long>
        {
            if (entity is null)
            {
                var result = UpdateResult.NotUpdated<T>(null);
                return Task.FromResult(result);
            }

            // As in the synchronous form, withIncludes is forwarded unchanged alongside the Id.
            return repository.UpdateAsync(entity.Id, withIncludes, patch);
        }

        public static Task<UpdateResult<T>> UpdateAsync<T>(
            this IUpdateRepository<T> repository,
            T entity,
            Func<IQueryable<T>, IQueryable<T>> includes,
            Action<T> patch)
            where T : class, IDataType<long>
        {
            if (entity is null)
            {
                var result = UpdateResult.NotUpdated<T>(null);
                return Task.FromResult(result);
            }

            return repository.UpdateAsync(entity.Id, includes, patch);
        }

        public static Task<UpdateResult<T>> UpdateAsync<T>(
            this IUpdateRepository<T> repository,
            T entity,
            IEnumerable<IUpdateContainer> updates)
            where T : class, IDataType<long>
        {
            if (entity is null)
            {
                var result = UpdateResult.NotUpdated<T>(null);
                return Task.FromResult(result);
            }

            if (updates is null)
            {
                // Mirrors the synchronous check: a present entity with no update list completes
                // with NotUpdated holding that entity, and the repository is not called.
                var result = UpdateResult.NotUpdated<T>(entity);
                return Task.FromResult(result);
            }

            return repository.UpdateAsync(entity.Id, updates);
        }

        public static Task<UpdateResult<T>> UpdateAsync<T>(
            this IUpdateRepository<T> repository,
            T entity,
            IEnumerable<IUpdateContainer> updates,
            PropertyBindings<T> bindings)
            where T : class, IDataType<long>
        {
            if (entity is null)
            {
                var result = UpdateResult.NotUpdated<T>(null);
                return Task.FromResult(result);
            }

            // Neither updates nor bindings is checked for null here; only a null entity
            // short-circuits.
            return repository.UpdateAsync(entity.Id, updates, bindings);
        }
    }
}
