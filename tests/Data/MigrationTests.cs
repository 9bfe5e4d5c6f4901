/*
 * Checks the IsMigrationPending and IsMigrationApplied database extensions in their sync, async,
 * generic and by-id forms. It checks them against a SQLite database before and after MigrateAsync.
 * CreateNotes is bound to MigrationsContext through its DbContext attribute, so migrating that
 * context applies it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Xunit;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Data;

/// <summary>
/// The context declares no entities; its schema comes only from the migration.
/// </summary>
public class MigrationsContext : DbContext
{
    public MigrationsContext(DbContextOptions<MigrationsContext> options) : base(options)
    {
    }
}

[DbContext(typeof(MigrationsContext))]
[Migration("20260101000000_CreateNotes")]
public class CreateNotes : Migration
{
    /// <summary>
    /// Creates a Notes table with a single long key column.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
        => migrationBuilder.CreateTable("Notes", t => new { Id = t.Column<long>() }, constraints: t => t.PrimaryKey("PK_Notes", n => n.Id));
}

/// <summary>
/// Migration checks.
/// </summary>
public class MigrationTests
{
    [Fact]
    public async Task MigrationIsPendingBeforeMigrateAndAppliedAfter()
    {
        // Ignoring PendingModelChangesWarning lets MigrateAsync run even though the empty context
        // model and the CreateNotes migration differ.
        var options = new DbContextOptionsBuilder<MigrationsContext>()
            .UseSqlite(Support.TestDb.OpenConnection())
            .ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning))
            .Options;
        using var context = new MigrationsContext(options);
        var database = context.Database;

        // The generic form and the string form are both checked; the string is the id given in the
        // Migration attribute.
        Assert.True(database.IsMigrationPending<CreateNotes>());
        Assert.True(await database.IsMigrationPendingAsync("20260101000000_CreateNotes"));
        Assert.False(await database.IsMigrationAppliedAsync<CreateNotes>());

        await database.MigrateAsync();

        Assert.False(await database.IsMigrationPendingAsync<CreateNotes>());
        Assert.True(database.IsMigrationApplied<CreateNotes>());
        Assert.True(database.IsMigrationApplied("20260101000000_CreateNotes"));
        Assert.False(database.IsMigrationPending("20260101000000_CreateNotes"));
    }
}
