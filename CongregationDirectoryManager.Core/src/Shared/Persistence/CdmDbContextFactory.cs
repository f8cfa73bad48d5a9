/*
 * Creates a new SQLite-backed CdmDbContext on every call from the ConfigPaths connection string;
 * each caller owns and disposes its context.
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
