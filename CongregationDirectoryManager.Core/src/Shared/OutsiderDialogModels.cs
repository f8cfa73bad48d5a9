/*
 * Records that carry data into and out of an outsider dialog: the mode, year, elder choices, taken
 * names and prefilled values.
 */
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;

namespace CongregationDirectoryManager.Core.Shared;

public sealed record OutsiderDialogContext(
    OutsiderDialogMode Mode,
    int ActiveYear,
    IReadOnlyList<ElderOption> Elders,
    IReadOnlyList<string> ExistingNames,
    OutsiderDialogResult Initial);

/// <summary>
/// The same shape serves as the prefilled Initial values and as the result, and its nullable fields
/// may be empty.
/// </summary>
public sealed record OutsiderDialogResult(
    string FullName,
    DateOnly? RemovalDate,
    string? Notes,
    string? ContactInfo,
    int? ResponsibleElderPublisherId);
