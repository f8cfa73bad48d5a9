/*
 * Read-only view of a publisher from another congregation.
 */
namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

public sealed record ExternalPublisher(
    int Id,
    string LastName,
    string FirstName,
    string? HomeCongregation,
    string? Phone,
    string? Email,
    string? Notes)
{
    /// <summary>
    /// Trim drops the gap when either name part is empty.
    /// </summary>
    public string DisplayName => $"{LastName} {FirstName}".Trim();
}
