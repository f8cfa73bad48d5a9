/*
 * One backup row of the circuit overseer's contact details and timestamps, copied field by field
 * from the database, with all text optional.
 */
namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>The circuit overseer's contact details.</summary>
public sealed record CircuitOverseerDto
{
    public string? Name { get; init; }
    public string? Phone { get; init; }
    public string? Email { get; init; }
    public string? Address { get; init; }
    public DateTime CreatedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }
}
