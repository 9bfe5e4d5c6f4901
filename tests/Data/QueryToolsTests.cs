/*
 * Tests several pieces. First, repository factories from DI: tracked versus untracked
 * repositories, the shared context, and a subclass that maps a concrete repository. Second, the
 * Selector builder with include, filter, ordering, paging and counts. Third,
 * OrderBySelectorsContainer and Includes. Finally, the entity base type's UTC handling and Clone.
 * The data comes from TestDb, which creates and seeds TestDbContext instances over SQLite
 * connections.
 */
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Implementations;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces;
using Cyvatra.Libraries.CSharp.Server.Contexts.Tools;
using Cyvatra.Libraries.CSharp.Server.DataTypes.BaseDataTypes;
using Cyvatra.Libraries.CSharp.Server.Tests.Support;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Data;

/// <summary>
/// Repository factories, query tools and the entity base.
/// </summary>
public class QueryToolsTests
{
    [Fact]
    public void FactoriesFromDependencyInjectionHandOutTrackedAndUntrackedRepositories()
    {
        // The same open connection is used for seeding and for the DI-registered context, so both
        // see the same rows.
        var connection = TestDb.OpenConnection();
        TestDb.Seed(TestDb.Create(connection), 2);
        using var provider = new ServiceCollection()
            .AddDbContext<TestDbContext>(o => o.UseSqlite(connection))
            .AddScoped<ICrudFactory, BaseCrudFactory<TestDbContext>>()
            .AddScoped<IReadFactory, BaseReadFactory<TestDbContext>>()
            .BuildServiceProvider();
        using var scope = provider.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<TestDbContext>();
        var factory = scope.ServiceProvider.GetRequiredService<ICrudFactory>();

        // Get hands out a tracking repository and GetRead a non-tracking one from the same
        // factory.
        var crud = factory.Get<Item>();
        var read = factory.GetRead<Item>();
        // The read-only find should leave the change tracker empty; its size is captured before
        // the tracked find.
        read.Find(1);
        var untracked = context.ChangeTracker.Entries().Count();
        crud.Find(2);

        Assert.Same(context, factory.Context);
        Assert.Same(context, read.Context);
        Assert.Same(context, scope.ServiceProvider.GetRequiredService<IReadFactory>().Context);
        Assert.Equal(0, untracked);
        // Only the entity from the tracking find is in the change tracker.
        Assert.Single(context.ChangeTracker.Entries());
    }

    [Fact]
    public async Task ReadRepositoryFindsByIdUntracked()
    {
        var connection = TestDb.OpenConnection();
        TestDb.Seed(TestDb.Create(connection), 1);
        using var provider = new ServiceCollection()
            .AddDbContext<TestDbContext>(o => o.UseSqlite(connection))
            .AddScoped<IReadFactory, BaseReadFactory<TestDbContext>>()
            .BuildServiceProvider();

        // Resolved from the root provider, so the context checked afterwards is the same
        // root-level instance the repository used.
        var item = await provider.GetRequiredService<IReadFactory>().Get<Item>().FindAsync(1);

        Assert.NotNull(item);
        Assert.Empty(provider.GetRequiredService<TestDbContext>().ChangeTracker.Entries());
    }

    /// <summary>
    /// Overriding FillSpecificRepositories maps Item to a concrete repository type, which the
    /// factory then hands out.
    /// </summary>
    private class MappedCrudFactory : BaseCrudFactory<TestDbContext>
    {
        public MappedCrudFactory(IServiceProvider provider) : base(provider)
        {
        }

        protected override void FillSpecificRepositories(Dictionary<Type, Type> typesCompliance)
            => typesCompliance[typeof(Item)] = typeof(CrudRepository<Item, TestDbContext>);
    }

    [Fact]
    public void FactorySubclassHandsOutTheMappedRepository()
    {
        using var provider = new ServiceCollection()
            .AddDbContext<TestDbContext>(o => o.UseSqlite(TestDb.OpenConnection()))
            .AddScoped<CrudRepository<Item, TestDbContext>>()
            .AddScoped<ICrudFactory, MappedCrudFactory>()
            .BuildServiceProvider();
        using var scope = provider.CreateScope();

        var repository = scope.ServiceProvider.GetRequiredService<ICrudFactory>().Get<Item>();

        // The factory's repository is the same instance the scope returns, so the factory resolves
        // the mapped type from the scope instead of constructing one.
        Assert.Same(scope.ServiceProvider.GetRequiredService<CrudRepository<Item, TestDbContext>>(), repository);
    }

    [Fact]
    public async Task SelectorIncludesFiltersOrdersPagesAndCounts()
    {
        using var db = TestDb.Create();
        TestDb.Seed(db, 10);
        IReadRepository<Item> repository = new CrudRepository<Item>(db);

        // With ten seeded items, ranks above 2 leave 3 to 10, eight rows. Descending order puts 10
        // first, skipping 1 drops it, and taking 3 leaves 9, 8 and 7.
        var selector = repository.Selector()
            .Include(i => i.Owner)
            .Where(i => i.Rank > 2)
            .OrderByDescending(i => i.Rank)
            .Skip(1)
            .Take(3);
        var page = selector.Build().ToArray();

        Assert.Equal(new[] { 9, 8, 7 }, page.Select(i => i.Rank));
        Assert.All(page, i => Assert.Equal("owner", i.Owner.Name));
        // With both flags false the count follows the whole query, giving the page size 3.
        Assert.Equal(3, selector.Count(false, false));
        // Both flags true give all 8 matches. With only the first flag true the count is 7: the
        // skip of 1 still applies, but the take does not.
        Assert.Equal(8, await selector.CountAsync(true, true));
        Assert.Equal(7, await selector.CountAsync(true, false));
    }

    [Fact]
    public void OrderingsApplyInPriorityOrderAndNoneIsRefused()
    {
        using var db = TestDb.Create();
        db.AddRange(new Item { Name = "b", Rank = 1 }, new Item { Name = "a", Rank = 2 }, new Item { Name = "a", Rank = 1 });
        db.SaveChanges();
        // Orderings are applied in the order added: by name, then by rank descending.
        var container = new OrderBySelectorsContainer<Item>();
        container.OrderBy(i => i.Name);
        container.OrderByDescending(i => i.Rank);
        var built = container.Build();
        // The built ordering still works after Clear, so Build captures the orderings as they
        // stand.
        container.Clear();

        var ordered = db.Items.OrderBy(built).Select(i => i.Name + i.Rank).ToArray();

        // Names ascending come first; between the two "a" rows the higher rank wins, giving a2,
        // a1, b1.
        Assert.Equal(new[] { "a2", "a1", "b1" }, ordered);
        // An empty container is refused with ArgumentException.
        Assert.Throws<ArgumentException>(() => db.Items.OrderBy(container));
    }

    [Fact]
    public void IncludesApplyTheDefaultTheFunctionOrEachInclude()
    {
        using var db = TestDb.Create();
        TestDb.Seed(db, 1);
        Func<IQueryable<Item>, IQueryable<Item>> ownerIncluded = q => q.Include(i => i.Owner);

        // Every query uses AsNoTracking, so an owner the seeding context already tracks cannot
        // fill Owner through fix-up. Passing true applies the given default function.
        var byDefault = db.Items.AsNoTracking().Include(true, ownerIncluded).Single();
        // Includes converts from a function and from a bool; the second argument of Apply is the
        // default to use.
        var byFunction = ((Includes<Item>)ownerIncluded).Apply(db.Items.AsNoTracking(), null).Single();
        var byInclude = new Includes<Item>().Include(i => i.Owner).Apply(db.Items.AsNoTracking(), null).Single();
        // An Includes converted from false ignores the default it is given, so Owner stays null.
        var none = ((Includes<Item>)false).Apply(db.Items.AsNoTracking(), ownerIncluded).Single();

        Assert.NotNull(byDefault.Owner);
        Assert.NotNull(byFunction.Owner);
        Assert.NotNull(byInclude.Owner);
        Assert.Null(none.Owner);
    }

    [Fact]
    public void BaseDataTypeKeepsUtcKindsAndClones()
    {
        // CreatedAt is expected to come back with Utc kind, and UpdatedAt with the same ticks as
        // the local input.
        var local = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Local);
        var entity = new Item { Name = "a", CreatedAt = local, UpdatedAt = local };

        // Clone returns a separate object, so renaming the clone leaves the original's Name
        // unchanged.
        var clone = (Item)entity.Clone();
        clone.Name = "b";

        Assert.Equal(DateTimeKind.Utc, entity.CreatedAt.Kind);
        Assert.Equal(local.Ticks, entity.UpdatedAt.Ticks);
        Assert.NotSame(entity, clone);
        Assert.Equal("a", entity.Name);
        Assert.Equal(entity.CreatedAt, clone.CreatedAt);
        // A new base object starts as not deleted.
        Assert.False(new BaseDataType().Deleted);
    }
}
