/*
 * Carries the display fields for one row of the inactive list.
 */
namespace CongregationDirectoryManager.Core.Features.Reports.Inactive.Domain;

public sealed record InactivePublisherListItem(
    string DisplayName,
    string GroupLabel,
    string LastServiceYear,
    string PublisherKey);
