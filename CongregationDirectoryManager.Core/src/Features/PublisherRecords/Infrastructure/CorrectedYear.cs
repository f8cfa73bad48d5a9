namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// A record imported with a service year other than the import target — the customer
/// chose to coerce its month into the target's synthesized year. The UI surfaces these
/// in the results panel so the user can confirm or revert the correction.
/// </summary>
public sealed record CorrectedYear(string DisplayName, int OriginalYear, int TargetYear);
