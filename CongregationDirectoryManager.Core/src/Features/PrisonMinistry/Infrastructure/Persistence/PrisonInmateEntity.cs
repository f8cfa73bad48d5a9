/*
 * Row for an inmate at a facility, with name, gender, ward, status and a dated state, plus an
 * optional study conductor.
 */
using JwPdfManagement.Documents.S21;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;

public sealed class PrisonInmateEntity
{
    public int Id { get; set; }
    public int FacilityId { get; set; }
    public PrisonFacilityEntity Facility { get; set; } = null!;

    public string LastName { get; set; } = "";
    public string? FirstName { get; set; }
    public Gender? Gender { get; set; }
    public string? Ward { get; set; }
    public InmateStatus Status { get; set; }

    public InmateState State { get; set; }
    public DateOnly? StateDate { get; set; }

    /// <summary>
    /// The conductor is a facility assignment, not a publisher, so it can name either a
    /// congregation or an outside publisher through whichever key that assignment holds.
    /// </summary>
    public int? StudyConductorAssignmentId { get; set; }
    public PrisonFacilityAssignmentEntity? StudyConductor { get; set; }

    public string? Notes { get; set; }

    public DateTime CreatedAtUtc { get; set; }
    public DateTime UpdatedAtUtc { get; set; }
}
