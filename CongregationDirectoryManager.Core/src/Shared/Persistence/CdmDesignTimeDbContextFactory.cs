using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace CongregationDirectoryManager.Core.Shared.Persistence;

/// <summary>
/// Used by the EF Core tools for <c>dotnet ef migrations add</c> /
/// <c>database update</c>. It builds the context against a throwaway temp
/// database, so no migration depends on a machine's ApplicationData path.
/// </summary>
public sealed class CdmDesignTimeDbContextFactory : IDesignTimeDbContextFactory<CdmDbContext>
{
    public CdmDbContext CreateDbContext(string[] args)
    {
        // The fixed file name in the temp directory is reused across tool runs and is not deleted
        // afterwards.
        var tempDbPath = Path.Combine(Path.GetTempPath(), "cdm-design.db");
        var optionsBuilder = new DbContextOptionsBuilder<CdmDbContext>()
            .UseSqlite($"Data Source={tempDbPath}");
        return new CdmDbContext(optionsBuilder.Options);
    }
}
