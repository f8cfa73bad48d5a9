namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

/// <summary>
/// Flattened assignment row; DisplayName comes from whichever person type is set.
/// </summary>
public sealed record FacilityAssignment(
    int Id,
    int FacilityId,
    int? PublisherId,
    int? ExternalPublisherId,
    string DisplayName,
    string? HomeCongregation,
    string? Phone,
    DateOnly? PermitValidUntil,
    bool IsCoordinator)
{
    /// <summary>The holder is a publisher from outside the congregation.</summary>
    public bool IsExternal => ExternalPublisherId is not null;
}
