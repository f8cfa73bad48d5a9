/*
 * Runs the SQLite migrations and the settings store against a real database file in a temp folder.
 * xUnit builds a new class instance per test, so each test gets its own folder, and Dispose
 * deletes it afterwards. Pooling=False keeps no pooled connection holding the file open when the
 * folder is removed.
 */
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace CongregationDirectoryManager.Tests.Persistence;

public sealed class DatabaseMigrationTests : IDisposable
{
    private readonly string _directory = Directory.CreateTempSubdirectory("cdm-tests-").FullName;

    private string ConnectionString => $"Data Source={Path.Combine(_directory, "cdm.db")};Pooling=False";

    [Fact]
    public void FreshFileMigratesToTheFullSchemaAndMigratingAgainChangesNothing()
    {
        var factory = new CdmDbContextFactory(ConnectionString);

        // Called twice to show that a second run on an up-to-date file neither fails nor leaves
        // anything pending.
        factory.EnsureMigrated();
        factory.EnsureMigrated();

        using var db = factory.CreateDbContext();
        Assert.Empty(db.Database.GetPendingMigrations());
        // The applied migrations must equal the full list, in the same order.
        Assert.Equal(db.Database.GetMigrations(), db.Database.GetAppliedMigrations());
        // Also fails if the model has changes that no migration covers.
        Assert.False(db.Database.HasPendingModelChanges());
        // The alias Value is the column name SqlQueryRaw expects for a scalar string result.
        var tables = db.Database
            .SqlQueryRaw<string>("SELECT name AS Value FROM sqlite_master WHERE type = 'table'")
            .ToHashSet();
        var modelTables = db.Model.GetEntityTypes().Select(e => e.GetTableName()!).Distinct().ToList();
        // Makes sure the prison feature's table is in the model before checking that every model
        // table exists in the file.
        Assert.Contains("PrisonFacilities", modelTables);
        Assert.All(modelTables, table => Assert.Contains(table, tables));
    }

    [Fact]
    public void SettingWrittenThroughTheStoreReadsBackThroughANewContext()
    {
        var factory = new CdmDbContextFactory(ConnectionString);
        factory.EnsureMigrated();

        // Two separate store instances write the same key; the later write must win.
        new EfSettingsStore(factory).Set(AppSettingKeys.CongregationName, "Północ");
        new EfSettingsStore(factory).Set(AppSettingKeys.CongregationName, "Południe");

        // A new factory and store do the reading, so no state held by the writing instances can
        // satisfy the assertion.
        var store = new EfSettingsStore(new CdmDbContextFactory(ConnectionString));
        Assert.Equal("Południe", store.Get(AppSettingKeys.CongregationName));
        // A key that was never written reads back as its declared default.
        Assert.Equal(AppSettingKeys.AutoBackupMaxCount.DefaultValue, store.Get(AppSettingKeys.AutoBackupMaxCount));
    }

    public void Dispose() => Directory.Delete(_directory, recursive: true);
}
