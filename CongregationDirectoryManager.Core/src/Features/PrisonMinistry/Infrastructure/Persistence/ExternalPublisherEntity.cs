/*
 * Database row for an outside publisher, holding the same fields as the domain record plus
 * creation and update times in UTC.
 */
namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;

public sealed class ExternalPublisherEntity
{
    public int Id { get; set; }
    public string LastName { get; set; } = "";
    public string FirstName { get; set; } = "";
    public string? HomeCongregation { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? Notes { get; set; }
    public DateTime CreatedAtUtc { get; set; }
    public DateTime UpdatedAtUtc { get; set; }
}
