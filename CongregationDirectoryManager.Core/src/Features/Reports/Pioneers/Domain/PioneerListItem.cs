/*
 * Immutable record for one pioneer list row, which also carries the pioneer category.
 */
namespace CongregationDirectoryManager.Core.Features.Reports.Pioneers.Domain;

public sealed record PioneerListItem(string DisplayName, string GroupLabel, PioneerCategory Category, string PublisherKey);
