namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

/// <summary>
/// The portable payload for adding one institution assignment to a publisher:
/// which facility the publisher is assigned to, whether that person is a
/// publisher of the congregation or an identified person outside it, and,
/// where the institution demands it, a permit and a coordinator flag.
/// <paramref name="PublisherId" /> names a publisher of the congregation;
/// <paramref name="ExternalPublisherId" /> names an identified person outside
/// it.
/// </summary>
public sealed record NewFacilityAssignment(
    int FacilityId,
    int? PublisherId,
    int? ExternalPublisherId,
    DateOnly? PermitValidUntil,
    bool IsCoordinator);
