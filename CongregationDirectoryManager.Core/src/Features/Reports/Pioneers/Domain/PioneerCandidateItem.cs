/*
 * Immutable value record describing one person offered as a pioneer candidate.
 */
namespace CongregationDirectoryManager.Core.Features.Reports.Pioneers.Domain;

public sealed record PioneerCandidateItem(string DisplayName, string GroupLabel, string PublisherKey);
