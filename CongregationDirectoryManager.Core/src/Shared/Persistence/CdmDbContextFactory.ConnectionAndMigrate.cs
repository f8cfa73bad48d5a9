namespace CongregationDirectoryManager.Core.Shared.Persistence;

using Microsoft.EntityFrameworkCore;

/// <summary>
/// Builds a fresh context per call; callers own and must dispose each one.
/// </summary>
public sealed class CdmDbContextFactory : IDbContextFactory<CdmDbContext>
{
    private readonly string _connectionString;

    /// <summary>
    /// Opens the database at <paramref name="connectionString"/>, by default the one file in the
    /// user's config folder (ConfigPaths).
    /// </summary>
    public CdmDbContextFactory(string? connectionString = null)
    {
        _connectionString = connectionString ?? ConfigPaths.ConnectionString;
    }

    public CdmDbContext CreateDbContext()
    {
        var optionsBuilder = new DbContextOptionsBuilder<CdmDbContext>();
        // Every context uses the one connection string given at construction, ConfigPaths' by default.
        optionsBuilder.UseSqlite(_connectionString);

        return new CdmDbContext(optionsBuilder.Options);
    }

    /// <summary>
    /// Brings the SQLite database up to the latest migration, creating the file when it is
    /// missing. No-op if the schema is already current.
    /// </summary>
    public void EnsureMigrated() => PersistenceServiceCollectionExtensions.EnsureMigrated(this);
}
