/*
 * Per-month tally for one facility, counting interested people, publishers and baptized, keyed by
 * service year and month ordinal, with an optional note.
 */
namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;

public sealed class PrisonFacilityMonthlyCountEntity
{
    public int Id { get; set; }
    public int FacilityId { get; set; }
    public PrisonFacilityEntity Facility { get; set; } = null!;
    public int ServiceYear { get; set; }
    public int MonthOrdinal { get; set; }
    public int Interested { get; set; }
    public int Publishers { get; set; }
    public int Baptized { get; set; }
    public string? Note { get; set; }
    public DateTime CreatedAtUtc { get; set; }
    public DateTime UpdatedAtUtc { get; set; }
}
