namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>The reference a backed-up row carries for an outsider: full name plus removal date.</summary>
public sealed record OutsiderRefDto
{
    public string FullName { get; init; } = "";
    public DateOnly? RemovalDate { get; init; }
}
