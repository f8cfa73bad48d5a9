using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// One-shot repair for DisplayNames wrecked by the earlier first-token-is-the-last-name swap
/// (a hyphenated double surname came out with its parts reversed): recomputed from the stored
/// inflected person_name. Runs once, at startup, gated by a setting.
/// </summary>
public static class SegmentedDisplayNameRepair
{
    public static int RunOnce(IDbContextFactory<CdmDbContext> factory, ISettingsStore settings)
    {
        ArgumentNullException.ThrowIfNull(factory);
        ArgumentNullException.ThrowIfNull(settings);
        // Once the flag is set this returns 0 and does no work.
        if (settings.Get<bool>(AppSettingKeys.SegmentedDisplayNamesRepaired)) return 0;
        var repaired = Repair(factory);
        // The flag is set even when nothing was repaired, so the scan runs only once.
        settings.Set(AppSettingKeys.SegmentedDisplayNamesRepaired, true);
        return repaired;
    }

    internal static int Repair(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        using var db = factory.CreateDbContext();
        // Query filters are ignored so soft-deleted Persons are repaired too; only names holding a
        // hyphen or apostrophe are loaded.
        var candidates = db.Publishers.IgnoreQueryFilters()
            .Where(p => p.PersonName != null && (p.PersonName.Contains("-") || p.PersonName.Contains("'")))
            .ToList();
        var repaired = 0;
        foreach (var p in candidates)
        {
            var canonical = S21PdfParser.FoldPersonNameToDisplayName(p.PersonName);
            // A null result from the fold leaves the stored name as it is; ordinal comparison
            // means a change in case alone also counts as a repair.
            if (canonical is not null && !string.Equals(canonical, p.DisplayName, StringComparison.Ordinal))
            {
                p.DisplayName = canonical;
                repaired++;
            }
        }
        // Saves only when something changed, in a single SaveChanges call.
        if (repaired > 0) db.SaveChanges();
        return repaired;
    }
}
