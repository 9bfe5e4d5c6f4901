/*
 * Implements create, read, update, delete and soft delete for an entity type with a long key over
 * one DbContext and its set. Explicit interface members call each other through self, so
 * synchronous forms block on their async forms. Most operations funnel into AddAsync over a
 * sequence, UpdateAsync with a predicate, and DeleteAsync over entities. Reads through Query pass
 * PrepareQuery, which a subclass can override to shape such queries. Updates by predicate, and
 * soft deletes through them, also load rows via Query, while a delete by predicate reads Set
 * directly.
 */
using Microsoft.EntityFrameworkCore;
using Cyvatra.Libraries.CSharp.Abstractions.Db;
using Cyvatra.Libraries.CSharp.Extensions;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces.Models;
using Cyvatra.Libraries.CSharp.Server.Contexts.Tools;
using Cyvatra.Libraries.CSharp.Updates.Adapters.Results;
using Cyvatra.Libraries.CSharp.Updates.Partial;
using Cyvatra.Libraries.CSharp.Updates.Partial.Abstractions;
using Cyvatra.Libraries.CSharp.Updates.Partial.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Implementations;

public class CrudRepository<TData> : ICrudRepository<TData> where TData : class, IDataType<long>
{
    /// <summary>
    /// Explicit interface members are callable only through the interface, so this reference lets
    /// the class reach its own members.
    /// </summary>
    private readonly ICrudRepository<TData> self;
    public CrudRepository(DbContext context)
    {
        Context = context;
        Set = context.Set<TData>();
        self = this;
    }
    protected DbContext Context { get; }
    protected DbSet<TData> Set { get; }
    DbContext IRawRepository.Context => Context;
    /// <summary>
    /// Synchronous members block on Result of the async form, and a failure surfaces wrapped in an
    /// AggregateException.
    /// </summary>
    UpdateResult<TData> ICreateRepository<TData>.Add(TData entity)
        => self.AddAsync(entity).Result;
    IEnumerable<UpdateResult<TData>> ICreateRepository<TData>.Add(IEnumerable<TData> entities)
        => self.AddAsync(entities).Result;
    async Task<UpdateResult<TData>> ICreateRepository<TData>.AddAsync(TData entity)
    {
        // A null entity becomes a NotUpdated result instead of an exception.
        if (entity is null) return UpdateResult.NotUpdated<TData>(entity);
        var result = await self.AddAsync(new[] { entity });
        return result.First();
    }
    async Task<IEnumerable<UpdateResult<TData>>> ICreateRepository<TData>.AddAsync(IEnumerable<TData> entities)
    {
        if (entities == null)
        {
            return Enumerable.Empty<UpdateResult<TData>>();
        }
        // Null items are skipped before tracking, and one SaveChanges writes the rest. The results
        // map each input item in order, so [a, null, b] gives Updated(a), NotUpdated(null),
        // Updated(b). The returned sequence is lazy and walks entities again when enumerated.
        await Context.AddRangeAsync(entities.Where(e => e != null));
        await Context.SaveChangesAsync();
        return entities.Select(e => e is null ? UpdateResult.NotUpdated<TData>(e) : UpdateResult.Updated(e));
    }
    protected virtual IQueryable<TData> PrepareQuery(IQueryable<TData> query) => query;
    /// <summary>
    /// Related data is loaded as the repository defines it; by default nothing more is loaded.
    /// </summary>
    protected virtual IQueryable<TData> DefaultIncludes(IQueryable<TData> query) => query;
    Selector<TData> IReadRepository<TData>.Selector() => new(self.Query());
    /// <summary>
    /// Query and the methods built on it go through PrepareQuery. Count, Any and All read Set
    /// directly and skip that filter.
    /// </summary>
    IQueryable<TData> IReadRepository<TData>.Query() => PrepareQuery(Set);
    IQueryable<TData> IReadRepository<TData>.Where(Expression<Func<TData, bool>> predicate) => self.Query().Where(predicate);
    /// <summary>
    /// Goes through Find with a predicate, so SingleOrDefault on the prepared query gives null for
    /// no match and throws if more than one row matches.
    /// </summary>
    TData? IReadRepository<TData>.Find(long id) => self.Find(e => e!.Id == id);
    TData? IReadRepository<TData>.Find(Expression<Func<TData, bool>> predicate) => self.Query().SingleOrDefault(predicate);
    /// <summary>
    /// Built on Any, so like Count it reads Set directly and ignores PrepareQuery.
    /// </summary>
    bool IReadRepository<TData>.Exist(long id) => self.Any(e => e!.Id == id);
    long IReadRepository<TData>.Count() => Set.LongCount();
    long IReadRepository<TData>.Count(Expression<Func<TData, bool>> predicate) => Set.LongCount(predicate);
    bool IReadRepository<TData>.Any() => Set.Any();
    bool IReadRepository<TData>.Any(Expression<Func<TData, bool>> predicate) => Set.Any(predicate);
    bool IReadRepository<TData>.All(Expression<Func<TData, bool>> predicate) => Set.All(predicate);
    SortedDictionary<TKey, TData> IReadRepository<TData>.ToHashMap<TKey>(Func<TData, TKey> keySelector)
        => self.ToHashMapAsync(keySelector).Result;
    async Task<TData?> IReadRepository<TData>.FindAsync(long id) => await self.Query().SingleOrDefaultAsync(e => e!.Id == id);
    async Task<TData?> IReadRepository<TData>.FindAsync(Expression<Func<TData, bool>> predicate) => await self.Query().SingleOrDefaultAsync(predicate);
    /// <summary>
    /// The includes are applied to the prepared query with DefaultIncludes handed to them, then the
    /// single row with that id is read.
    /// </summary>
    async Task<TData?> IReadRepository<TData>.FindAsync(long id, Includes<TData> includes)
        => await includes.Apply(self.Query(), DefaultIncludes).SingleOrDefaultAsync(e => e!.Id == id);
    async Task<bool> IReadRepository<TData>.ExistAsync(long id) => await self.AnyAsync(e => e!.Id == id);
    async Task<long> IReadRepository<TData>.CountAsync() => await Set.LongCountAsync();
    async Task<long> IReadRepository<TData>.CountAsync(Expression<Func<TData, bool>> predicate) => await Set.LongCountAsync(predicate);
    async Task<bool> IReadRepository<TData>.AnyAsync() => await Set.AnyAsync();
    async Task<bool> IReadRepository<TData>.AnyAsync(Expression<Func<TData, bool>> predicate) => await Set.AnyAsync(predicate);
    async Task<bool> IReadRepository<TData>.AllAsync(Expression<Func<TData, bool>> predicate) => await Set.AllAsync(predicate);

    async Task<SortedDictionary<TKey, TData>> IReadRepository<TData>.ToHashMapAsync<TKey>(Func<TData, TKey> keySelector)
        => await ToHashMapAsync(self.Query(), keySelector);

    /// <summary>
    /// Loads the whole query into memory, groups by key and keeps the first row of each group. Rows
    /// A(3), B(1), C(3) give {1: B, 3: A} in key order.
    /// </summary>
    private async Task<SortedDictionary<TKey, TData>> ToHashMapAsync<TKey>(IQueryable<TData> query, Func<TData, TKey> keySelector)
        => (await query!.ToArrayAsync())
               .GroupBy(keySelector)
               .ToSortedDictionary(g => g.Key, g => g.First(), true);

    UpdateResult<TData>? IUpdateRepository<TData>.Update(long id, Action<TData> patch)
        => self.UpdateAsync(id, patch).Result;
    UpdateResult<TData>? IUpdateRepository<TData>.Update(long id, Func<TData, UpdateResult<TData>> patch)
        => self.UpdateAsync(id, patch).Result;
    UpdateResult<TData>? IUpdateRepository<TData>.Update(long id, Includes<TData> includes, Action<TData> patch)
        => self.UpdateAsync(id, includes, patch).Result;
    UpdateResult<TData>? IUpdateRepository<TData>.Update(long id, IEnumerable<IUpdateContainer> updates)
        => self.UpdateAsync(id, updates).Result;
    UpdateResult<TData>? IUpdateRepository<TData>.Update(long id, IEnumerable<IUpdateContainer> updates, PropertyBindings<TData> bindings)
        => self.UpdateAsync(id, updates, bindings).Result;
    IEnumerable<UpdateResult<TData>> IUpdateRepository<TData>.Update(Action<TData> patch)
        => self.UpdateAsync(patch).Result;
    IEnumerable<UpdateResult<TData>> IUpdateRepository<TData>.Update(Expression<Func<TData, bool>> predicate, Action<TData> patch)
        => self.UpdateAsync(predicate, patch).Result;
    async Task<UpdateResult<TData>?> IUpdateRepository<TData>.UpdateAsync(long id, Func<TData, UpdateResult<TData>> patch)
    {
        // The patch's own result is captured in the closure and returned; if no row has that id,
        // the patch never runs and null comes back.
        UpdateResult<TData>? result = null;
        await self.UpdateAsync(id, update => { result = patch(update); });
        return result;
    }
    async Task<UpdateResult<TData>?> IUpdateRepository<TData>.UpdateAsync(long id, Action<TData> patch)
    {
        // FirstOrDefault yields null when no row matched the id.
        var result = await self.UpdateAsync(e => e.Id == id, patch);
        return result.FirstOrDefault();
    }
    async Task<UpdateResult<TData>?> IUpdateRepository<TData>.UpdateAsync(long id, Includes<TData> includes, Action<TData> patch)
    {
        // The row is loaded tracked with its related data first; the update below then finds the
        // same tracked instance, so patch sees the included data.
        await includes.Apply(self.Query(), DefaultIncludes).Where(e => e.Id == id).AsTracking().LoadAsync();
        return await self.UpdateAsync(id, patch);
    }
    /// <summary>
    /// UpdateFunc turns the containers into a patch, which then goes through the id-based update.
    /// </summary>
    Task<UpdateResult<TData>?> IUpdateRepository<TData>.UpdateAsync(long id, IEnumerable<IUpdateContainer> updates)
        => self.UpdateAsync(id, updates.UpdateFunc<TData>());
    Task<UpdateResult<TData>?> IUpdateRepository<TData>.UpdateAsync(long id, IEnumerable<IUpdateContainer> updates, PropertyBindings<TData> bindings)
        => self.UpdateAsync(id, updates.UpdateFunc(bindings));
    /// <summary>
    /// A predicate that is always true patches every row the prepared query returns.
    /// </summary>
    Task<IEnumerable<UpdateResult<TData>>> IUpdateRepository<TData>.UpdateAsync(Action<TData> patch)
        => self.UpdateAsync(_ => true, patch);
    async Task<IEnumerable<UpdateResult<TData>>> IUpdateRepository<TData>.UpdateAsync(Expression<Func<TData, bool>> predicate, Action<TData> patch)
    {
        // AsTracking makes the loaded rows tracked even if the context defaults to no tracking, so
        // the changes made by patch are saved.
        var data = await self.Query().Where(predicate).AsTracking().ToArrayAsync();
        foreach (var item in data)
        {
            patch(item);
            // Every loaded row gets a fresh UpdatedAt and is marked Modified, so all its columns
            // are written. It is reported as Updated even if patch changed nothing.
            item.UpdatedAt = DateTime.UtcNow;
            Context.Entry(item).State = EntityState.Modified;
        }
        // One SaveChanges covers the whole batch; with no matching rows nothing is written and the
        // result is empty.
        await Context.SaveChangesAsync();
        return data.Select(e => UpdateResult.Updated(e));
    }
    DeleteResult IDeleteRepository<TData>.Delete(long id) => self.DeleteAsync(id).Result;
    DeleteResult IDeleteRepository<TData>.Delete(IEnumerable<long> ids) => self.DeleteAsync(ids).Result;
    DeleteResult IDeleteRepository<TData>.Delete(Expression<Func<TData, bool>> predicate) => self.DeleteAsync(predicate).Result;
    DeleteResult IDeleteRepository<TData>.DeleteAll(int step) => self.DeleteAllAsync(step).Result;
    DeleteResult IDeleteRepository<TData>.SoftDelete(long id) => self.SoftDeleteAsync(id).Result;
    DeleteResult IDeleteRepository<TData>.SoftDelete(IEnumerable<long> ids) => self.SoftDeleteAsync(ids).Result;
    DeleteResult IDeleteRepository<TData>.SoftDelete(Expression<Func<TData, bool>> predicate) => self.SoftDeleteAsync(predicate).Result;
    DeleteResult IDeleteRepository<TData>.SoftDeleteAll(int step) => self.SoftDeleteAllAsync(step).Result;
    Task<DeleteResult> IDeleteRepository<TData>.DeleteAsync(long id) => self.DeleteAsync(new[] { id });
    Task<DeleteResult> IDeleteRepository<TData>.DeleteAsync(IEnumerable<long> ids)
    {
        // A null id list deletes nothing; otherwise ids.Contains becomes part of the query
        // predicate.
        if (ids == null) return Task.FromResult(DeleteResult.NoDeleted());
        return self.DeleteAsync(e => ids.Contains(e.Id));
    }
    async Task<DeleteResult> IDeleteRepository<TData>.DeleteAsync(Expression<Func<TData, bool>> predicate)
    {
        // Rows are read from Set, not Query, so PrepareQuery does not narrow what a predicate
        // delete removes.
        var data = await Set.Where(predicate).ToArrayAsync();
        return await self.DeleteAsync(data);
    }
    async Task<DeleteResult> IDeleteRepository<TData>.DeleteAsync(IEnumerable<TData> entities)
    {
        if (entities == null) return DeleteResult.NoDeleted();
        // Only entities that Set.Contains finds are removed and reported, and the others are
        // dropped from the result.
        TData[] entitiesDeleted = entities.Where(this.Contains).ToArray();
        Set.RemoveRange(entitiesDeleted);
        await Context.SaveChangesAsync();
        return DeleteResult.Deleted(entitiesDeleted);
    }
    async Task<DeleteResult> IDeleteRepository<TData>.DeleteAllAsync(int step)
    {
        var result = DeleteResult.NoDeleted();
        // Removes rows in batches of step until the set is empty, summing the results. For
        // example, 250 rows with step 100 take batches of 100, 100 and 50.
        while (Set.Any())
        {
            var data = await Set.Take(step).ToArrayAsync();
            result += await self.DeleteAsync(data);
        }
        return result;
    }
    Task<DeleteResult> IDeleteRepository<TData>.SoftDeleteAsync(long id) => self.SoftDeleteAsync(new[] { id });
    Task<DeleteResult> IDeleteRepository<TData>.SoftDeleteAsync(IEnumerable<long> ids)
    {
        if (ids == null) return Task.FromResult(DeleteResult.NoDeleted());
        return self.SoftDeleteAsync(e => ids.Contains(e.Id));
    }
    async Task<DeleteResult> IDeleteRepository<TData>.SoftDeleteAsync(Expression<Func<TData, bool>> predicate)
    {
        // Rows already marked deleted are excluded, so a repeated soft delete keeps their first
        // DeletedAt.
        Expression<Func<TData, bool>> filter = e => !e.Deleted;
        var newPredicate = filter.AndAlso(predicate);
        // Going through the predicate update also sets UpdatedAt and loads rows via Query, so
        // PrepareQuery applies here.
        var result = await self.UpdateAsync(newPredicate, update =>
        {
            update.Deleted = true;
            update.DeletedAt = DateTimeOffset.UtcNow;
        });
        return DeleteResult.Deleted(result);
    }
    async Task<DeleteResult> IDeleteRepository<TData>.SoftDeleteAllAsync(int step)
    {
        var result = DeleteResult.NoDeleted();
        // Each round loads up to step undeleted rows and hands them to SoftDeleteAsync, adding its
        // result. The loop runs while any undeleted row remains.
        while (Set.Any(e => !e.Deleted))
        {
            var data = await Set.Where(e => !e.Deleted).Take(step).ToArrayAsync();
            result += await self.SoftDeleteAsync(data);
        }
        return result;
    }
    /// <summary>
    /// Used as a method group by DeleteAsync to keep only entities present in the set.
    /// </summary>
    private bool Contains(TData e) => Set.Contains(e);
}
