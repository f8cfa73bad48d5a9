namespace CongregationDirectoryManager.Core.Features.Outsiders.Domain;

/// <summary>
/// One outsider record (the Obdobie 0 data). <see cref="Id"/> is the
/// primary key, so two outsiders may share a name.
/// </summary>
public sealed record Outsider(
    int Id,
    string FullName,
    DateOnly? RemovalDate,
    string? Notes,
    string? ContactInfo);
