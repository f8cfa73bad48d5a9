namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>One emergency contact of a publisher.</summary>
public sealed record EmergencyContactDto
{
    public string Name { get; init; } = "";
    public string Phone { get; init; } = "";
}
