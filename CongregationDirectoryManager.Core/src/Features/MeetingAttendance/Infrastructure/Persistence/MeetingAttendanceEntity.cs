using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure.Persistence;

/// <summary>
/// Persistence row for a single congregation meeting in a service year.
/// </summary>
public sealed class MeetingAttendanceEntity
{
    /// <summary>Primary key.</summary>
    public int Id { get; set; }

    /// <summary>FK to the owned service year; part of the natural key.</summary>
    public int ServiceYearId { get; set; }
    /// <summary>
    /// Set by EF when the row is loaded with its year; treat it as unset on a freshly built row.
    /// </summary>
    public ServiceYearEntity ServiceYear { get; set; } = null!;

    /// <summary>The meeting's local date; its service month is derived from this and the year start.</summary>
    public DateTime MeetingDate { get; set; }

    /// <summary>Midweek or Weekend.</summary>
    public MeetingType MeetingType { get; set; }

    /// <summary>In-person attendance.</summary>
    public int OnSiteCount { get; set; }

    /// <summary>Online attendance.</summary>
    public int OnlineCount { get; set; }

    /// <summary>The meeting did not occur; excluded from totals.</summary>
    public bool IsCancelled { get; set; }

    /// <summary>UTC timestamp of row creation.</summary>
    public DateTime CreatedAtUtc { get; set; }

    /// <summary>UTC timestamp of the last update.</summary>
    public DateTime UpdatedAtUtc { get; set; }
}

/// <summary>
/// Fluent configuration for <see cref="MeetingAttendanceEntity"/>: one meeting
/// per service year/type/date, and 'MeetingType' stored as an integer.
/// </summary>
internal sealed class MeetingAttendanceEntityConfiguration : IEntityTypeConfiguration<MeetingAttendanceEntity>
{
    public void Configure(EntityTypeBuilder<MeetingAttendanceEntity> builder)
    {
        // Table name is fixed here, so renaming the class does not rename the table.
        builder.ToTable("MeetingAttendance");

        builder.HasKey(e => e.Id);

        // Two meetings of the same type on the same date cannot coexist.
        builder.HasIndex(e => new { e.ServiceYearId, e.MeetingType, e.MeetingDate })
            .IsUnique();

        // Stored as an integer, so reordering or renumbering MeetingType values changes the
        // meaning of existing rows.
        builder.Property(e => e.MeetingType).HasConversion<int>();

        // Restrict means a service year cannot be deleted while meetings still point to it; remove
        // those rows first.
        builder.HasOne(e => e.ServiceYear)
            .WithMany()
            .HasForeignKey(e => e.ServiceYearId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
