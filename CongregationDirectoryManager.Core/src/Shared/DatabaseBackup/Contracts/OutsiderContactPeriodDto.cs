/*
 * Immutable record for one outsider contact period, identified by the outsider's full name and
 * optional removal date, the service year and the period number.
 */
using CongregationDirectoryManager.Core;
namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;
public sealed record OutsiderContactPeriodDto
{
public string OutsiderFullName { get; init; } = "";
public DateOnly? OutsiderRemovalDate { get; init; }
public int ServiceYear { get; init; }
public int Period { get; init; }
public string? ResponsibleElderIdentityHash { get; init; }
/// <summary>
/// Null leaves the contact outcome unrecorded, unlike an explicit true or false.
/// </summary>
public bool? ContactSucceeded { get; init; }
public DateOnly? ContactDate { get; init; }
public string? AdditionalInfo { get; init; }
public DateOnly? Deadline { get; init; }
public bool DeadlineIsManual { get; init; }
public DateTime CreatedAtUtc { get; init; }
public DateTime UpdatedAtUtc { get; init; }
}
