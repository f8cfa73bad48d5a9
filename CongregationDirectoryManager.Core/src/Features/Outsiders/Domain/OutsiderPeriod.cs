namespace CongregationDirectoryManager.Core.Features.Outsiders.Domain;

/// <summary>
/// One contact period's data for one outsider — Obdobie 1 or Obdobie 2
/// ("Potvrdenie 1"/"Potvrdenie 2" in user-facing text), each with its own
/// independently editable <see cref="Deadline"/>.
/// </summary>
public sealed record OutsiderPeriod(
    int OutsiderId,
    int ServiceYear,
    int Period,
    int? ResponsibleElderPublisherId,
    string? ResponsibleElderName,
    bool? ContactSucceeded,
    DateOnly? ContactDate,
    string? AdditionalInfo,
    DateOnly? Deadline,
    bool DeadlineIsManual);
