namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// Outcome of an add-publisher operation. It carries the publisher key and, optionally, the display
/// name of an existing record.
/// </summary>
public sealed record AddPublisherResult(AddPublisherOutcome Outcome,
                                        string PublisherKey,
                                        string? ExistingDisplayName = null);
