/*
 * Defines a small model of items that may belong to an owner, plus helpers for an in-memory SQLite
 * database holding it. OpenConnection returns the open connection that keeps the database alive.
 * Create builds a context on that connection and creates the schema. Seed then fills the database
 * with numbered items.
 */
using Cyvatra.Libraries.CSharp.Server.DataTypes.BaseDataTypes;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Support;

public class Owner : BaseDataType
{
    public string Name { get; set; }
}

public class Item : BaseDataType
{
    public string Name { get; set; }

    public int Rank { get; set; }

    public long? OwnerId { get; set; }

    public Owner Owner { get; set; }
}

public class TestDbContext : DbContext
{
    public TestDbContext(DbContextOptions<TestDbContext> options) : base(options)
    {
    }

    public DbSet<Item> Items => Set<Item>();

    public DbSet<Owner> Owners => Set<Owner>();
}

/// <summary>
/// A test database: SQLite in memory, living as long as its open connection.
/// </summary>
public static class TestDb
{
    public static SqliteConnection OpenConnection()
    {
        var connection = new SqliteConnection("DataSource=:memory:");
        connection.Open();
        return connection;
    }

    public static TestDbContext Create(SqliteConnection connection = null)
    {
        // Without a connection, a fresh one is opened that no one else holds, so that database can
        // be reached only through this context.
        var options = new DbContextOptionsBuilder<TestDbContext>().UseSqlite(connection ?? OpenConnection()).Options;
        var context = new TestDbContext(options);
        context.Database.EnsureCreated();
        return context;
    }

    public static Item[] Seed(TestDbContext context, int count)
    {
        var owner = new Owner { Name = "owner" };
        // All items share one Owner instance, so a single owner row is saved; with count 25, ranks
        // run from 1 to 25 and names from item1 to item25.
        var items = Enumerable.Range(1, count).Select(i => new Item { Name = $"item{i}", Rank = i, Owner = owner }).ToArray();
        context.AddRange(items);
        context.SaveChanges();
        // Detaching the saved entities makes later queries on this context read from the database
        // instead of handing back the tracked objects.
        context.ChangeTracker.Clear();
        return items;
    }
}
