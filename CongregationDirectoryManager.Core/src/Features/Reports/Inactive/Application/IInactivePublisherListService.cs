/*
 * Contract for building inactive-list items from already loaded publishers, given today's date and
 * the configured threshold; the view model filters and sorts the result.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Reports.Inactive.Domain;

namespace CongregationDirectoryManager.Core.Features.Reports.Inactive.Application;

/// <summary>Lists the inactive publishers among the loaded ones.</summary>
public interface IInactivePublisherListService
{
    IReadOnlyList<InactivePublisherListItem> Build(IReadOnlyList<Publisher> publishers, DateTime today, int threshold);
}
