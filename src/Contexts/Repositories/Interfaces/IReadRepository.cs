/*
 * Declares the read side of a repository over class entities with long ids. It covers queryable
 * access, lookup by id or predicate, existence, counting and quantifier checks, and keyed
 * collection into a sorted dictionary, each in synchronous and asynchronous form. Only the negated
 * existence checks have default bodies; every other member is left to the implementing class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Cyvatra.Libraries.CSharp.Abstractions.Db;
using Cyvatra.Libraries.CSharp.Server.Contexts.Tools;

namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces
{
    
    public interface IReadRepository<T>: IRawRepository
        where T: class, IDataType<long>
    {
        #region Synchronous
        
        public Selector<T> Selector();
        
        public IQueryable<T> Query();
        
        public IQueryable<T> Where(Expression<Func<T, bool>> predicate);

        public T Find(long id);

        public T Find(Expression<Func<T, bool>> predicate);

        public bool Exist(long id);
        
        public long Count();

        public long Count(Expression<Func<T, bool>> predicate);

        public bool Any();

        public bool Any(Expression<Func<T, bool>> predicate);

        public bool All(Expression<Func<T, bool>> predicate);

        public SortedDictionary<TKey, T> ToHashMap<TKey>(Func<T, TKey> keySelector);

        #endregion
        
        #region Synchronous aliases

        /// <summary>
        /// Simply negates Exist, so it costs the same store lookup and follows Exist for any id,
        /// including ones that are absent.
        /// </summary>
        public bool NotExist(long id){
            var exist = Exist(id);
            return !exist;
        }
        
        #endregion
        
        #region Asynchronous

        public Task<T> FindAsync(long id);

        public Task<T> FindAsync(Expression<Func<T, bool>> predicate);

        public Task<T> FindAsync(long id, Includes<T> includes);

        public Task<bool> ExistAsync(long id);
        
        public Task<long> CountAsync();

        public Task<long> CountAsync(Expression<Func<T, bool>> predicate);

        public Task<bool> AnyAsync();

        public Task<bool> AnyAsync(Expression<Func<T, bool>> predicate);

        public Task<bool> AllAsync(Expression<Func<T, bool>> predicate);

        public Task<SortedDictionary<TKey, T>> ToHashMapAsync<TKey>(Func<T, TKey> keySelector);
        
        #endregion
        
        #region Asynchronous aliases

        /// <summary>
        /// Awaits ExistAsync and negates the outcome; any exception from the lookup propagates
        /// through the returned task.
        /// </summary>
        public async Task<bool> NotExistAsync(long id){
            var exist = await ExistAsync(id);
            return !exist;
        }
        
        #endregion
    }
}
