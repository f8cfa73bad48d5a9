namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>A service group of one year; overseer and assistant by identity hash.</summary>
public sealed record ServiceGroupDto
{
    public int Year { get; init; }
    public int Number { get; init; }
    public string? OverseerIdentityHash { get; init; }
    public string? AssistantIdentityHash { get; init; }
    public string SourcePath { get; init; } = "";
    public DateTime CreatedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }
}
