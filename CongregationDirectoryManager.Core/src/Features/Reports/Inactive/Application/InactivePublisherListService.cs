/*
 * Builds the inactive list from loaded publishers: deleted and transferred ones are dropped, and
 * those already inactive or flagged by the detector for today and the threshold are kept, sorted
 * by name collation.
 */
using System.Globalization;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Reports.Inactive.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Reports.Inactive.Application;

/// <summary>
/// The inactive list: publishers already moved to the inactive group, and those whom
/// <see cref="InactivePublisherDetector"/> finds without a report for the threshold's months.
/// </summary>
public sealed class InactivePublisherListService : IInactivePublisherListService
{
    /// <summary>
    /// The year column takes the stored original inactive year, else the highest service year, else
    /// empty text; with no original year and years 2022 and 2024, it shows "2024".
    /// </summary>
    public IReadOnlyList<InactivePublisherListItem> Build(IReadOnlyList<Publisher> publishers, DateTime today, int threshold)
    {
        ArgumentNullException.ThrowIfNull(publishers);
        // The detector runs only for publishers not already inactive, because || short-circuits.
        return publishers
            .Where(p => !p.IsDeleted && !p.IsTransferred
                && (p.IsInactive || InactivePublisherDetector.Detect(p, today, threshold).IsInactiveCandidate))
            .Select(p => new InactivePublisherListItem(
                p.DisplayName,
                p.GroupDisplayName,
                (p.InactiveOriginalYear ?? (p.ServiceYears.IsDefaultOrEmpty ? null : p.ServiceYears.Max()))
                    ?.ToString(CultureInfo.InvariantCulture) ?? "",
                p.Key))
            .OrderBy(i => i.DisplayName, NameCollation.Comparer)
            .ToList();
    }
}
