/*
 * Row linking a facility to the person who serves there, who is either a congregation publisher or
 * an outside one, with an optional permit expiry and a coordinator flag.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;

public sealed class PrisonFacilityAssignmentEntity
{
    public int Id { get; set; }
    public int FacilityId { get; set; }
    public PrisonFacilityEntity Facility { get; set; } = null!;

    /// <summary>
    /// Exactly one of the two person keys is set, and the database check constraint enforces this.
    /// </summary>
    public int? PublisherId { get; set; }
    public PublisherEntity? Publisher { get; set; }

    public int? ExternalPublisherId { get; set; }
    public ExternalPublisherEntity? ExternalPublisher { get; set; }

    public DateOnly? PermitValidUntil { get; set; }
    public bool IsCoordinator { get; set; }

    public DateTime CreatedAtUtc { get; set; }
    public DateTime UpdatedAtUtc { get; set; }
}
