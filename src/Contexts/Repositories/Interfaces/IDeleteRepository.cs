/*
 * Declares the delete operations of a repository over entities with long ids, in hard and soft
 * forms, each for a single entity, an id, an id list, an entity list, a predicate or the whole
 * set. Default bodies reduce the convenience overloads to a smaller core. Synchronous list and
 * whole-set deletes block on their asynchronous versions. Entity overloads forward by id or wrap
 * the entity in an array. Every Remove, SoftRemove and Erase name forwards to a Delete or
 * SoftDelete counterpart, so implementers supply only the bodiless members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Abstractions.Db;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces.Models;

namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces
{
    
    public interface IDeleteRepository<TData>: IRawRepository
        where TData: IDataType<long>
    {
        #region Synchronous
        
        public DeleteResult Delete(TData entity)
        {
            // A null entity yields a zero-count result without reaching the store; otherwise the
            // entity goes through the list overload as a one-element array.
            if(entity == null) return DeleteResult.NoDeleted();
            return Delete(new TData[] {entity});
        }

        public DeleteResult Delete(long id);

        public DeleteResult Delete(IEnumerable<TData> entities)
        {
            // Blocks the calling thread until the asynchronous delete finishes; a failure surfaces
            // through Result wrapped in an AggregateException.
            var task = DeleteAsync(entities);
            return task.Result;
        }

        public DeleteResult Delete(IEnumerable<long> ids);

        public DeleteResult Delete(Expression<Func<TData, bool>> predicate);

        public DeleteResult DeleteAll() {
            // Runs DeleteAllAsync, which deletes by a predicate matching every row, and waits for
            // its count.
            var task = DeleteAllAsync();
            return task.Result;
        }

        public DeleteResult DeleteAll(int step);
        
        public DeleteResult SoftDelete(TData entity)
        {
            if(entity == null) return DeleteResult.NoDeleted();
            // Soft deletion of one entity needs only its id, so the rest of the instance plays no
            // part.
            return SoftDelete(entity.Id);
        }

        public DeleteResult SoftDelete(long id);
        
        public DeleteResult SoftDelete(IEnumerable<TData> entities)
        {
            if(entities == null) return DeleteResult.NoDeleted();
            // Nulls are dropped lazily, and the predicate keeps rows equal to one of the remaining
            // entities. For example, a list holding only nulls gives a predicate that matches
            // nothing.
            var filtered = entities.Where(e => e != null);
            return SoftDelete(e => filtered.Contains(e));
        }

        public DeleteResult SoftDelete(IEnumerable<long> ids);

        public DeleteResult SoftDelete(Expression<Func<TData, bool>> predicate);

        public DeleteResult SoftDeleteAll(){
            // Blocks on the asynchronous whole-set soft delete in the same way DeleteAll does for
            // hard deletes.
            var task = SoftDeleteAllAsync();
            return task.Result;
        }

        public DeleteResult SoftDeleteAll(int step);
        #endregion


        #region Synchronous aliases

        /// <summary>
        /// Each alias forwards to the Delete or SoftDelete overload with the same arguments, so
        /// results and null handling are identical.
        /// </summary>
        public DeleteResult Remove(TData entity) => Delete(entity);

        public DeleteResult Remove(long id) => Delete(id);

        public DeleteResult Remove(IEnumerable<TData> entities) => Delete(entities);

        public DeleteResult Remove(IEnumerable<long> ids) => Delete(ids);

        public DeleteResult Remove(Expression<Func<TData, bool>> predicate) => Delete(predicate);

        public DeleteResult RemoveAll() => DeleteAll();
        
        public DeleteResult RemoveAll(int step) => DeleteAll(step);

        public DeleteResult SoftRemove(TData entity) => SoftDelete(entity);

        public DeleteResult SoftRemove(long id) => SoftDelete(id);

        public DeleteResult SoftRemove(IEnumerable<TData> entities) => SoftDelete(entities);

        public DeleteResult SoftRemove(IEnumerable<long> ids) => SoftDelete(ids);

        public DeleteResult SoftRemove(Expression<Func<TData, bool>> predicate) => SoftDelete(predicate);

        public DeleteResult SoftRemoveAll() => SoftDeleteAll();
        
        public DeleteResult SoftRemoveAll(int step) => SoftDeleteAll(step);

        /// <summary>
        /// Erase chains through RemoveAll to DeleteAll, so all three clear the whole set and return
        /// the same count.
        /// </summary>
        public DeleteResult Erase() => RemoveAll();

        public DeleteResult Erase(int step) => RemoveAll(step);

        public DeleteResult SoftErase() => SoftRemoveAll();

        public DeleteResult SoftErase(int step) => SoftRemoveAll(step);

        #endregion

        #region Asynchronous

        public Task<DeleteResult> DeleteAsync(TData entity)
        {
            // Wraps the entity in a one-element array for the list overload.
            return DeleteAsync(new TData[] {entity});
        }

        public Task<DeleteResult> DeleteAsync(long id);

        public Task<DeleteResult> DeleteAsync(IEnumerable<long> ids);

        public Task<DeleteResult> DeleteAsync(Expression<Func<TData, bool>> predicate);

        public Task<DeleteResult> DeleteAsync(IEnumerable<TData> entities);

        public Task<DeleteResult> DeleteAllAsync()
        {
            // The predicate e => true matches every row, so a whole-set delete is carried out as a
            // predicate delete.
            return DeleteAsync(e => true);
        }

        public Task<DeleteResult> DeleteAllAsync(int step);

        public Task<DeleteResult> SoftDeleteAsync(TData entity)
        {
            if (entity == null)
            {
                var result = DeleteResult.NoDeleted();
                // Returns an already completed task with a zero count, so no store call is made
                // for a null entity.
                return Task.FromResult(result);
            }
            return SoftDeleteAsync(entity.Id);
        }

        public Task<DeleteResult> SoftDeleteAsync(long id);

        public Task<DeleteResult> SoftDeleteAsync(IEnumerable<long> ids);

        public Task<DeleteResult> SoftDeleteAsync(Expression<Func<TData, bool>> predicate);

        public Task<DeleteResult> SoftDeleteAsync(IEnumerable<TData> entities)
        {
            if (entities == null)
            {
                var result = DeleteResult.NoDeleted();
                return Task.FromResult(result);
            }

            // Ids are projected lazily from the non-null entities. For example, entities with ids
            // 3, null and 7 lead to soft-deleting ids 3 and 7.
            var ids = entities.Where(e => e != null).Select(e => e.Id);
            return SoftDeleteAsync(ids);
        }

        public Task<DeleteResult> SoftDeleteAllAsync()
        {
            // Uses the same match-everything predicate as DeleteAllAsync, but through the soft
            // path.
            return SoftDeleteAsync(e => true);
        }

        public Task<DeleteResult> SoftDeleteAllAsync(int step);

        #endregion

        #region Asynchronous aliases

        public Task<DeleteResult> RemoveAsync(TData entity) => DeleteAsync(entity);

        public Task<DeleteResult> RemoveAsync(long id) => DeleteAsync(id);

        public Task<DeleteResult> RemoveAsync(IEnumerable<TData> entities) => DeleteAsync(entities);

        public Task<DeleteResult> RemoveAsync(IEnumerable<long> ids) => DeleteAsync(ids);

        public Task<DeleteResult> RemoveAsync(Expression<Func<TData, bool>> predicate) => DeleteAsync(predicate);

        public Task<DeleteResult> RemoveAllAsync() => DeleteAllAsync();

        public Task<DeleteResult> RemoveAllAsync(int step) => DeleteAllAsync(step);

        public Task<DeleteResult> SoftRemoveAsync(TData entity) => SoftDeleteAsync(entity);

        public Task<DeleteResult> SoftRemoveAsync(long id) => SoftDeleteAsync(id);

        public Task<DeleteResult> SoftRemoveAsync(IEnumerable<TData> entities) => SoftDeleteAsync(entities);

        public Task<DeleteResult> SoftRemoveAsync(IEnumerable<long> ids) => SoftDeleteAsync(ids);

        public Task<DeleteResult> SoftRemoveAsync(Expression<Func<TData, bool>> predicate) => SoftDeleteAsync(predicate);

        public Task<DeleteResult> SoftRemoveAllAsync() => SoftDeleteAllAsync();

        public Task<DeleteResult> SoftRemoveAllAsync(int step) => SoftDeleteAllAsync(step);

        /// <summary>
        /// Like its synchronous counterpart, EraseAsync reaches DeleteAllAsync by way of
        /// RemoveAllAsync.
        /// </summary>
        public Task<DeleteResult> EraseAsync() => RemoveAllAsync();

        public Task<DeleteResult> EraseAsync(int step) => RemoveAllAsync(step);

        public Task<DeleteResult> SoftEraseAsync() => SoftRemoveAllAsync();

        public Task<DeleteResult> SoftEraseAsync(int step) => SoftRemoveAllAsync(step);

        #endregion
    }
}
