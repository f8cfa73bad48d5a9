/*
 * Builds a CdmDbContext configured for SQLite, using the connection string supplied by
 * ConfigPaths.
 */
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Shared.Persistence;

public sealed class CdmDbContextFactory : IDbContextFactory<CdmDbContext>
{
    public CdmDbContext CreateDbContext()
    {
        var optionsBuilder = new DbContextOptionsBuilder<CdmDbContext>();
        optionsBuilder.UseSqlite(ConfigPaths.ConnectionString);
        return new CdmDbContext(optionsBuilder.Options);
    }
}
