/*
 * Tests CrudRepository<Item, TestDbContext> over a seeded SQLite database. It covers adding and
 * querying, and updates by patch action, by function, and by partial update containers with or
 * without property bindings. It also covers updates with includes, hard and soft deletes in their
 * entity, id, id list, predicate and all forms, and the answers to null, empty and missing input.
 * Start gives each test a fresh context and repository. The tests clear the change tracker before
 * reading back so that values come from the database.
 */
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Implementations;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces.Models;
using Cyvatra.Libraries.CSharp.Server.Tests.Support;
using Cyvatra.Libraries.CSharp.Updates.Partial;
using Cyvatra.Libraries.CSharp.Updates.Partial.Abstractions;
using Cyvatra.Libraries.CSharp.Updates.Partial.Bindings;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Data;

/// <summary>
/// CrudRepository over SQLite.
/// </summary>
public class RepositoryTests
{
    /// <summary>
    /// Each call creates and seeds a new database; the assertions expect seeded ids and ranks 1 to
    /// count, with names such as "item2".
    /// </summary>
    private static (TestDbContext Db, ICrudRepository<Item> Repository) Start(int count)
    {
        var db = TestDb.Create();
        TestDb.Seed(db, count);
        return (db, new CrudRepository<Item, TestDbContext>(db));
    }

    /// <summary>
    /// Names the target property by string and carries the new value.
    /// </summary>
    private static PartialUpdateContainer Change(string property, object value) => new() { Property = property, Update = value };

    [Fact]
    public async Task AddsAndReadsEntities()
    {
        var (db, repository) = Start(0);

        // A null entry yields a result with IsUpdated false instead of an error, while the other
        // two are added.
        var added = repository.Add(new[] { new Item { Name = "b", Rank = 2 }, null, new Item { Name = "a", Rank = 1 } }).ToArray();
        var single = await repository.AddAsync(new Item { Name = "c", Rank = 3 });

        Assert.Equal(new[] { true, false, true }, added.Select(r => r.IsUpdated));
        Assert.Equal(3, db.Items.Count());
        // Ids assigned on insert are read back from the result entities.
        Assert.Equal("a", repository.Find(added[2].Entity.Id).Name);
        Assert.Equal("c", (await repository.FindAsync(i => i.Rank == 3)).Name);
        Assert.Equal(single.Entity.Id, (await repository.FindAsync(single.Entity.Id)).Id);
        Assert.True(repository.Exist(single.Entity.Id));
        Assert.True(await repository.NotExistAsync(99));
        Assert.True(repository.IsNotExist(99));
        // Counts come back as long.
        Assert.Equal((3L, 2L), (repository.Count(), await repository.CountAsync(i => i.Rank > 1)));
        Assert.True(repository.Any() && await repository.AnyAsync(i => i.Name == "b"));
        Assert.True(repository.All(i => i.Rank > 0));
        Assert.False(await repository.AllAsync(i => i.Rank > 1));
        Assert.Equal(new[] { "a", "b" }, repository.Where(i => i.Rank < 3).OrderBy(i => i.Rank).Select(i => i.Name));
        Assert.Equal(new[] { 1, 2, 3 }, repository.ToHashMap(i => i.Rank).Keys);
        Assert.Equal("c", (await repository.ToHashMapAsync(i => i.Name))["c"].Name);
    }

    [Fact]
    public async Task UpdatesByPatchFuncAndPartialChanges()
    {
        var (db, repository) = Start(3);
        // Going one second back tolerates clock granularity when comparing the new UpdatedAt
        // values.
        var before = DateTime.UtcNow.AddSeconds(-1);

        var patched = await repository.UpdateAsync(1, i => i.Name = "patched");
        var byFunc = repository.Update(2, i => { i.Rank = 20; return Updates.Adapters.Results.UpdateResult.Updated(i); });
        // The lowercase "name" is expected to match Name, and the string "30" is expected to be
        // converted to the int rank 30.
        var partial = await repository.UpdateAsync(3, new IUpdateContainer[] { Change("name", "partial"), Change("Rank", "30") });
        // The bindings map the outside name "title" onto Name.
        var bound = repository.Update(1, new[] { Change("title", "bound") }, new PropertyBindings<Item>().Bind("title", i => i.Name));
        // An unknown property name leaves the row not updated.
        var unknown = await repository.UpdateAsync(2, new[] { Change("nothing", 1) });
        // Adds 100 to every rank: 1, 20 and 30 become 101, 120 and 130.
        var all = await repository.UpdateAsync(i => i.Rank += 100);
        db.ChangeTracker.Clear();

        Assert.True(patched.IsUpdated && byFunc.IsUpdated && partial.IsUpdated && bound.IsUpdated);
        Assert.False(unknown.IsUpdated);
        Assert.Equal(3, all.Count());
        var items = db.Items.OrderBy(i => i.Id).ToArray();
        // Item 1 was patched and then bound, so it ends as "bound"; item 2 keeps its seeded name.
        Assert.Equal(new[] { "bound", "item2", "partial" }, items.Select(i => i.Name));
        Assert.Equal(new[] { 101, 120, 130 }, items.Select(i => i.Rank));
        // Each updated row carries a new UpdatedAt of Utc kind.
        Assert.All(items, i => Assert.True(i.UpdatedAt > before && i.UpdatedAt.Kind == DateTimeKind.Utc));
    }

    [Fact]
    public async Task UpdatesWithIncludesGivePatchTheRelatedData()
    {
        var (db, repository) = Start(2);
        string ownerSeenByFunction = null;
        string ownerSeenByDefault = "unset";

        // Includes given as a function load Owner before the patch runs.
        repository.Update(1, new Contexts.Tools.Includes<Item>(q => q.Include(i => i.Owner)), i => ownerSeenByFunction = i.Owner?.Name);
        // Clearing the tracker keeps item 2's owner from being filled in by entities loaded in the
        // previous update.
        db.ChangeTracker.Clear();
        // Passing true asks for the default includes; the test expects Owner to be null there, so
        // for Item that default loads no Owner.
        await repository.UpdateAsync(db.Items.Single(i => i.Id == 2), true, i => ownerSeenByDefault = i.Owner?.Name);

        Assert.Equal("owner", ownerSeenByFunction);
        Assert.Null(ownerSeenByDefault);
    }

    [Fact]
    public async Task DeletesByEntityIdIdsPredicateAndAll()
    {
        var (db, repository) = Start(10);
        var entity = db.Items.Single(i => i.Id == 1);

        // Each form returns a DeleteResult whose Count is the number of rows removed.
        Assert.Equal(1, repository.Delete(entity).Count);
        Assert.Equal(1, (await repository.DeleteAsync(2)).Count);
        Assert.Equal(2, repository.Remove(new long[] { 3, 4 }).Count);
        Assert.Equal(1, (await repository.RemoveAsync(i => i.Rank == 5)).Count);
        Assert.Equal(new[] { 6, 7, 8, 9, 10 }, db.Items.Select(i => i.Rank).OrderBy(r => r));
        // Erase removes all the remaining rows, five here.
        Assert.Equal(5, repository.Erase(2).Count);
        Assert.Empty(db.Items);
    }

    [Fact]
    public async Task SoftDeletesByEntityIdIdsPredicateAndAll()
    {
        var (db, repository) = Start(10);

        Assert.Equal(1, repository.SoftDelete(db.Items.Single(i => i.Id == 1)).Count);
        Assert.Equal(1, (await repository.SoftDeleteAsync(2)).Count);
        Assert.Equal(2, (await repository.SoftRemoveAsync(db.Items.Where(i => i.Id == 3 || i.Id == 4).ToArray())).Count);
        Assert.Equal(1, repository.SoftRemove(new long[] { 5 }).Count);
        Assert.Equal(1, (await repository.SoftDeleteAsync(i => i.Rank == 6)).Count);
        // Rows 1 to 6 are already soft-deleted, so erasing the rest marks the last 4.
        Assert.Equal(4, (await repository.SoftEraseAsync(3)).Count);
        db.ChangeTracker.Clear();

        // Soft deletion keeps every row, but flags each one and stamps DeletedAt.
        Assert.Equal(10, db.Items.Count());
        Assert.All(db.Items.ToArray(), i => Assert.True(i.Deleted && i.DeletedAt.HasValue));
    }

    [Fact]
    public async Task SoftDeleteLeavesAlreadyDeletedRowsUntouched()
    {
        var (db, repository) = Start(3);
        await repository.SoftDeleteAsync(1);
        db.ChangeTracker.Clear();
        var first = db.Items.AsNoTracking().Single(i => i.Id == 1).DeletedAt;

        // Only the two rows not yet deleted are counted, and row 1 keeps its original DeletedAt.
        var again = await repository.SoftDeleteAllAsync();

        Assert.Equal(2, again.Count);
        Assert.Equal(first, db.Items.AsNoTracking().Single(i => i.Id == 1).DeletedAt);
    }

    [Fact]
    public async Task NullAndEmptyInputsAreAnsweredWithoutTheDatabase()
    {
        var (db, repository) = Start(2);

        // Null input is answered with a not-updated result.
        Assert.False((await repository.AddAsync((Item)null)).IsUpdated);
        Assert.Empty(await repository.AddAsync((IEnumerable<Item>)null));
        Assert.False(repository.Update((Item)null, i => i.Rank = 0).IsUpdated);
        Assert.False((await repository.UpdateAsync(db.Items.First(), (IEnumerable<IUpdateContainer>)null)).IsUpdated);
        // Updating a missing id returns null rather than a not-updated result.
        Assert.Null(await repository.UpdateAsync(99, i => i.Rank = 0));
        // Null and empty input is compared by equality with NoDeleted.
        Assert.Equal(DeleteResult.NoDeleted(), repository.Delete((Item)null));
        Assert.Equal(DeleteResult.NoDeleted(), await repository.DeleteAsync((IEnumerable<long>)null));
        Assert.Equal(DeleteResult.NoDeleted(), await repository.SoftDeleteAsync((Item)null));
        // Deleting a missing id answers false.
        Assert.False(await repository.DeleteAsync(99));
        // Both seeded rows are still undeleted after all of the calls above.
        Assert.Equal(2, db.Items.Count(i => !i.Deleted));
    }
}
