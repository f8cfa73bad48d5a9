using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure.Persistence;

/// <summary>
/// Persistence row for a manually entered monthly figure: entered meetings and
/// attendance for one service month and meeting type, shown where that month has
/// no <see cref="MeetingAttendanceEntity"/> rows.
/// </summary>
public sealed class MonthlyAttendanceOverrideEntity
{
    /// <summary>Primary key.</summary>
    public int Id { get; set; }

    /// <summary>FK to the owned service year; part of the natural key.</summary>
    public int ServiceYearId { get; set; }
    /// <summary>
    /// Set by EF when the row is loaded with its year; treat it as unset on a freshly built row.
    /// </summary>
    public ServiceYearEntity ServiceYear { get; set; } = null!;

    /// <summary>The service month, ordinal 0-11 within the year.</summary>
    public int ServiceMonth { get; set; }

    /// <summary>Midweek or weekend.</summary>
    public MeetingType MeetingType { get; set; }

    /// <summary>Entered meetings held.</summary>
    public int NumberOfMeetings { get; set; }

    /// <summary>Entered total attendance across those meetings.</summary>
    public int TotalAttendance { get; set; }

    /// <summary>UTC timestamp of row creation.</summary>
    public DateTime CreatedAtUtc { get; set; }

    /// <summary>UTC timestamp of the last update.</summary>
    public DateTime UpdatedAtUtc { get; set; }
}

/// <summary>
/// Fluent configuration for <see cref="MonthlyAttendanceOverrideEntity"/>: one
/// override per service year, month and type, and 'MeetingType' stored as an integer.
/// </summary>
internal sealed class MonthlyAttendanceOverrideEntityConfiguration : IEntityTypeConfiguration<MonthlyAttendanceOverrideEntity>
{
    public void Configure(EntityTypeBuilder<MonthlyAttendanceOverrideEntity> builder)
    {
        builder.ToTable("MonthlyAttendanceOverrides");

        builder.HasKey(e => e.Id);

        // One override per year, type and month; the calculator keeps just one override per slot.
        builder.HasIndex(e => new { e.ServiceYearId, e.MeetingType, e.ServiceMonth })
            .IsUnique();

        // Stored as an integer, so renumbering MeetingType values changes the meaning of existing
        // rows.
        builder.Property(e => e.MeetingType).HasConversion<int>();

        // Restrict blocks deleting a service year that still has overrides.
        builder.HasOne(e => e.ServiceYear)
            .WithMany()
            .HasForeignKey(e => e.ServiceYearId)
            .OnDelete(DeleteBehavior.Restrict);
    }
}
