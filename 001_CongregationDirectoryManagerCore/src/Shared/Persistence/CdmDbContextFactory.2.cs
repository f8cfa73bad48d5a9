namespace CongregationDirectoryManager.Core.Shared.Persistence;

using Microsoft.EntityFrameworkCore;

/// <summary>
/// Builds a fresh context per call; callers own and must dispose each one.
/// </summary>
public sealed class CdmDbContextFactory : IDbContextFactory<CdmDbContext>
{
    public CdmDbContext CreateDbContext()
    {
        var optionsBuilder = new DbContextOptionsBuilder<CdmDbContext>();
        // Every context uses the single connection string from ConfigPaths.
        optionsBuilder.UseSqlite(ConfigPaths.ConnectionString);

        return new CdmDbContext(optionsBuilder.Options);
    }
}
