/*
 * Declares the update operations of a repository over class entities with long ids. A change can
 * be an in-place patch action, a patch function that builds its own result, a sequence of update
 * containers, or containers with property bindings. Overloads that take an entity only check it
 * and forward its Id to the matching id-based overload. The id overloads and the bulk updates, by
 * predicate or over the whole set, carry the real work. Asynchronous forms mirror the synchronous
 * ones with the same checks.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Abstractions.Db;
using Cyvatra.Libraries.CSharp.Server.Contexts.Tools;
using Cyvatra.Libraries.CSharp.Updates.Adapters.Results;
using Cyvatra.Libraries.CSharp.Updates.Partial.Abstractions;
using Cyvatra.Libraries.CSharp.Updates.Partial.Bindings;

namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces
{
    
    public interface IUpdateRepository<T>: IRawRepository
        where T: class, IDataType<long>
    {
        #region Synchronous

        public UpdateResult<T> Update(T entity, Action<T> patch)
        {
            // A null entity yields a not-updated result carrying default(T), which is null for
            // this class-constrained T, and no id-based update is attempted.
            if(entity == null) return UpdateResult.NotUpdated(default(T));
            // Only entity.Id is passed on, so the id overload decides which instance the patch
            // acts on.
            return Update(entity.Id, patch);
        }

        public UpdateResult<T> Update(T entity, Func<T, UpdateResult<T>> patch)
        {
            if(entity == null) return UpdateResult.NotUpdated(default(T));
            return Update(entity.Id, patch);
        }

        public UpdateResult<T> Update(T entity, IEnumerable<IUpdateContainer> updates) {
            if(entity == null) return UpdateResult.NotUpdated(default(T));
            // Null updates give a not-updated result carrying the given entity, so the caller gets
            // its own instance back.
            if(updates == null) return UpdateResult.NotUpdated(entity);
            return Update(entity.Id, updates);
        }

        public UpdateResult<T> Update(T entity,
                                      IEnumerable<IUpdateContainer> updates,
                                      PropertyBindings<T> bindings)
        {
            // Only the entity is checked here; updates and bindings go to the id overload as
            // given.
            if(entity == null) return UpdateResult.NotUpdated(default(T));
            return Update(entity.Id, updates, bindings);
        }

        public UpdateResult<T> Update(long id, Action<T> patch);

        public UpdateResult<T> Update(long id, Func<T, UpdateResult<T>> patch);

        public UpdateResult<T> Update(long id, Includes<T> includes, Action<T> patch);

        public UpdateResult<T> Update(long id, IEnumerable<IUpdateContainer> updates);

        public UpdateResult<T> Update(long id, IEnumerable<IUpdateContainer> updates, PropertyBindings<T> bindings);

        public IEnumerable<UpdateResult<T>> Update(Action<T> patch);
        
        public IEnumerable<UpdateResult<T>> Update(Expression<Func<T, bool>> predicate, Action<T> patch);

        #endregion


        #region Asynchronous

        public Task<UpdateResult<T>> UpdateAsync(T entity, Action<T> patch)
        {
            if(entity == null) {
                var result = UpdateResult.NotUpdated(default(T));
                // Hands back an already completed task, so a null entity never reaches the
                // asynchronous id overload.
                return Task.FromResult(result);
            }
            return UpdateAsync(entity.Id, patch);
        }

        public Task<UpdateResult<T>> UpdateAsync(T entity, Func<T, UpdateResult<T>> patch)
        {
            if(entity == null) {
                var result = UpdateResult.NotUpdated(default(T));
                return Task.FromResult(result);
            }
            return UpdateAsync(entity.Id, patch);
        }

        public Task<UpdateResult<T>> UpdateAsync(T entity, IEnumerable<IUpdateContainer> updates)
        {
            if(entity == null) {
                var result = UpdateResult.NotUpdated(default(T));
                return Task.FromResult(result);
            }
            // Follows the same null-updates rule as the synchronous overload: the result carries
            // the entity and no update runs.
            if(updates == null) {
                var result = UpdateResult.NotUpdated(entity);
                return Task.FromResult(result);
            }
            return UpdateAsync(entity.Id, updates);
        }

        public Task<UpdateResult<T>> UpdateAsync(T entity,
                                                 IEnumerable<IUpdateContainer> updates,
                                                 PropertyBindings<T> bindings)
        {
            // As in the synchronous bindings overload, only the entity is checked before
            // forwarding.
            if(entity == null) {
                var result = UpdateResult.NotUpdated(default(T));
                return Task.FromResult(result);
            }
            return UpdateAsync(entity.Id, updates, bindings);
        }

        public Task<UpdateResult<T>> UpdateAsync(long id, Action<T> patch);

        public Task<UpdateResult<T>> UpdateAsync(long id, Func<T, UpdateResult<T>> patch);

        public Task<UpdateResult<T>> UpdateAsync(long id, Includes<T> includes, Action<T> patch);

        public Task<UpdateResult<T>> UpdateAsync(long id, IEnumerable<IUpdateContainer> updates);

        public Task<UpdateResult<T>> UpdateAsync(long id,
                                                 IEnumerable<IUpdateContainer> updates,
                                                 PropertyBindings<T> bindings);

        public Task<IEnumerable<UpdateResult<T>>> UpdateAsync(Action<T> patch);
        
        public Task<IEnumerable<UpdateResult<T>>> UpdateAsync(Expression<Func<T, bool>> predicate, Action<T> patch);

        #endregion
    }
}
