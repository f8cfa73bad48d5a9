/*
 * Maps one row per service year to the ServiceYears table through EF Core, with nullable int
 * meeting days and string meeting times. The configuration makes Year unique and stores Origin as
 * an integer. It also hides rows with IsDeleted set from every query that does not ignore filters.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// Globalny rejestr jednego roku służby: jeden wiersz = jeden rok, wraz z dniami
/// i godzinami zebrań zboru.
/// </summary>
public sealed class ServiceYearEntity
{
    public int Id { get; set; }
    public int Year { get; set; }
    public ServiceYearOrigin Origin { get; set; }
    public DateTime CreatedAtUtc { get; set; }
    public int? MidweekMeetingDay { get; set; }
    public string? MidweekMeetingTime { get; set; }
    public int? WeekendMeetingDay { get; set; }
    public string? WeekendMeetingTime { get; set; }
    public int? JanuaryMidweekMeetingDay { get; set; }
    public string? JanuaryMidweekMeetingTime { get; set; }
    public int? JanuaryWeekendMeetingDay { get; set; }
    public string? JanuaryWeekendMeetingTime { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime? DeletedAtUtc { get; set; }

    public static readonly Expression<Func<ServiceYearEntity, bool>> SelectorVisible =
        _ => true;
}

/// <summary>
/// Konfiguracja encji rejestru roku służby.
/// </summary>
internal sealed class ServiceYearEntityConfiguration : IEntityTypeConfiguration<ServiceYearEntity>
{
    public void Configure(EntityTypeBuilder<ServiceYearEntity> builder)
    {
        builder.ToTable("ServiceYears");
        builder.HasKey(e => e.Id);
        // The unique index covers soft-deleted rows as well, so a deleted year still occupies its
        // Year value.
        builder.HasIndex(e => e.Year).IsUnique();
        // Stored as the enum's integer value, so renumbering ServiceYearOrigin members changes the
        // meaning of existing rows.
        builder.Property(e => e.Origin).HasConversion<int>();
        builder.HasQueryFilter(e => !e.IsDeleted);
    }
}
