/*
 * Row for a prison facility with its address, director and contact details, and the assignments,
 * inmates and monthly counts that belong to it.
 */
namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;

public sealed class PrisonFacilityEntity
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string? Street { get; set; }
    public string? PostalCode { get; set; }
    public string? City { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }

    public string? DirectorName { get; set; }
    public string? DirectorTitle { get; set; }
    public string? DirectorPhone { get; set; }
    public string? DirectorEmail { get; set; }

    public string? ContactName { get; set; }
    public string? ContactTitle { get; set; }
    public string? ContactPhone { get; set; }
    public string? ContactEmail { get; set; }

    public string? Notes { get; set; }

    public DateTime CreatedAtUtc { get; set; }
    public DateTime UpdatedAtUtc { get; set; }

    /// <summary>
    /// These start as empty lists so code can add to them on a new facility; after a query they
    /// stay empty unless they are loaded.
    /// </summary>
    public List<PrisonFacilityAssignmentEntity> Assignments { get; set; } = new();
    public List<PrisonInmateEntity> Inmates { get; set; } = new();
    public List<PrisonFacilityMonthlyCountEntity> MonthlyCounts { get; set; } = new();
}
