/*
 * Reports whether an EF Core migration is still pending or already applied, named either by its id
 * string or by its migration class. The generic overloads read the id from the class's
 * MigrationAttribute and delegate to the string overloads. Those fetch the whole pending or
 * applied list from EF Core and look for an exact match. The sync and async variants behave the
 * same way.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Microsoft.EntityFrameworkCore.Infrastructure;

public static class DatabaseFacadeExtensions
{
    public static bool IsMigrationPending<T>(this DatabaseFacade databaseFacade)
    {
        var migration = typeof(T);
        var name = GetMigrationName(migration);
        return databaseFacade.IsMigrationPending(name);
    }

    public static async Task<bool> IsMigrationPendingAsync<T>(this DatabaseFacade databaseFacade)
    {
        var migration = typeof(T);
        var name = GetMigrationName(migration);
        return await databaseFacade.IsMigrationPendingAsync(name);
    }

    public static bool IsMigrationPending(this DatabaseFacade databaseFacade, string name)
    {
        // Each call asks EF Core to compare the migrations in the model assembly with the
        // database's history table, so every check costs a database query.
        var migrations = databaseFacade.GetPendingMigrations();
        // String equality here is ordinal and case-sensitive, so the name must be the full
        // migration id as EF Core lists it, not just the class name.
        return migrations.Any(m => m == name);
    }

    public static async Task<bool> IsMigrationPendingAsync(this DatabaseFacade databaseFacade, string name)
    {
        var migrations = await databaseFacade.GetPendingMigrationsAsync();
        return migrations.Any(m => m == name);
    }

    public static bool IsMigrationApplied<T>(this DatabaseFacade databaseFacade)
    {
        var migration = typeof(T);
        var name = GetMigrationName(migration);
        return databaseFacade.IsMigrationApplied(name);
    }

    public static async Task<bool> IsMigrationAppliedAsync<T>(this DatabaseFacade databaseFacade)
    {
        var migration = typeof(T);
        var name = GetMigrationName(migration);
        return await databaseFacade.IsMigrationAppliedAsync(name);
    }

    public static bool IsMigrationApplied(this DatabaseFacade databaseFacade, string name)
    {
        var migrations = databaseFacade.GetAppliedMigrations();
        // The applied list comes from the database history table, so a migration applied by
        // another process still counts.
        return migrations.Any(m => m == name);
    }

    public static async Task<bool> IsMigrationAppliedAsync(this DatabaseFacade databaseFacade, string name)
    {
        var migrations = await databaseFacade.GetAppliedMigrationsAsync();
        return migrations.Any(m => m == name);
    }

    /// <summary>
    /// Gives the attribute's Id, or an empty string when the type has no MigrationAttribute; the
    /// callers then look that empty string up like any other id instead of failing.
    /// </summary>
    private static string GetMigrationName(Type type)
    {
        if (!Attribute.IsDefined(type, typeof(MigrationAttribute)))
        {
            return string.Empty;
        }

        var attr = Attribute.GetCustomAttribute(type, typeof(MigrationAttribute)) as MigrationAttribute;

        // The IsDefined check above guarantees the attribute exists, so the cast result is not
        // null here.
        return attr!.Id;
    }
}
