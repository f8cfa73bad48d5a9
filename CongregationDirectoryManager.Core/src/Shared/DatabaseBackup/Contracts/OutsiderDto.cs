namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>
/// A person outside the congregation's roster; identified by full name plus removal date, as
/// <see cref="OutsiderRefDto"/> refers to it.
/// </summary>
public sealed record OutsiderDto
{
    public string FullName { get; init; } = "";
    public DateOnly? RemovalDate { get; init; }
    public string? Notes { get; init; }
    public string? ContactInfo { get; init; }
    public DateTime CreatedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }
    public bool IsDeleted { get; init; }
    public DateTime? DeletedAtUtc { get; init; }
}
