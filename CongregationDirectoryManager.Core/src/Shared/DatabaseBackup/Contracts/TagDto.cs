namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>A document tag; documents refer to it by name.</summary>
public sealed record TagDto
{
    public string Name { get; init; } = "";
    public string? Color { get; init; }
    public DateTime CreatedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }
}
