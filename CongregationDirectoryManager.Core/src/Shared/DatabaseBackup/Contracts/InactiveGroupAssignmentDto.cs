/*
 * Immutable record linking a publisher identity hash to a group number for one year, with creation
 * and update timestamps.
 */
namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

public sealed record InactiveGroupAssignmentDto
{
    public int Year { get; init; }
    public string PublisherIdentityHash { get; init; } = "";
    public int GroupNumber { get; init; }
    public DateTime CreatedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }
}
