/*
 * Maps outsiders for EF Core: one row holds a person's global data, and contact records hang off
 * it, one for each service year and period. The configurations name both tables, delete an
 * outsider's contact records along with it, hide soft-deleted outsiders from queries, allow at
 * most one record per outsider, year and period, and clear the responsible-elder link when that
 * publisher is deleted.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Persistence;

/// <summary>
/// Osoba kontaktowana obok zboru (korespondent, krewny niebędący zwiastunem).
/// Encja globalna; stan per rok ori w <see cref="OutsiderContactPeriodEntity"/>.
/// </summary>
public sealed class OutsiderEntity
{
    public int Id { get; set; }
    public string FullName { get; set; } = "";
    public DateOnly? RemovalDate { get; set; }
    public string? Notes { get; set; }
    public string? ContactInfo { get; set; }
    public List<OutsiderContactPeriodEntity> Periods { get; set; } = new();
    public DateTime CreatedAtUtc { get; set; }
    public DateTime UpdatedAtUtc { get; set; }

    /// <summary>
    /// Soft-delete flag read by the query filter; the cascade to Periods applies only when the row
    /// is actually deleted.
    /// </summary>
    public bool IsDeleted { get; set; }
    public DateTime? DeletedAtUtc { get; set; }
}

/// <summary>Stan osoby kontaktowanej w konkretnym okresie po kampanii ori: rok
/// ori × okres (1/2). Wiele okresów na jedną <see cref="OutsiderEntity"/>.</summary>
public sealed class OutsiderContactPeriodEntity
{
    public int Id { get; set; }

    /// <summary>
    /// Foreign key to the owning outsider; deleting the outsider deletes this record.
    /// </summary>
    public int OutsiderId { get; set; }
    public OutsiderEntity Outsider { get; set; } = null!;

    public int ServiceYear { get; set; }
    /// <summary>
    /// Together with OutsiderId and ServiceYear, covered by a unique index.
    /// </summary>
    public int Period { get; set; }

    /// <summary>
    /// Optional link to a publisher; set to null when that publisher is deleted.
    /// </summary>
    public int? ResponsibleElderPublisherId { get; set; }
    public PublisherEntity? ResponsibleElder { get; set; }

    /// <summary>
    /// Null, true and false are three distinct states.
    /// </summary>
    public bool? ContactSucceeded { get; set; }
    public DateOnly? ContactDate { get; set; }
    public string? AdditionalInfo { get; set; }

    public DateOnly? Deadline { get; set; }
    public bool DeadlineIsManual { get; set; }

    public DateTime CreatedAtUtc { get; set; }
    public DateTime UpdatedAtUtc { get; set; }
}

internal sealed class OutsiderEntityConfiguration : IEntityTypeConfiguration<OutsiderEntity>
{
    public void Configure(EntityTypeBuilder<OutsiderEntity> builder)
    {
        builder.ToTable("Outsiders");
        builder.HasKey(e => e.Id);
        builder.Property(e => e.FullName).IsRequired();

        builder.HasMany(e => e.Periods)
            .WithOne(p => p.Outsider)
            .HasForeignKey(p => p.OutsiderId)
            .OnDelete(DeleteBehavior.Cascade);

        // Outsiders with IsDeleted set are left out of every query unless the filter is ignored;
        // contact records have no such filter of their own.
        builder.HasQueryFilter(e => !e.IsDeleted);
    }
}

internal sealed class OutsiderContactPeriodEntityConfiguration : IEntityTypeConfiguration<OutsiderContactPeriodEntity>
{
    public void Configure(EntityTypeBuilder<OutsiderContactPeriodEntity> builder)
    {
        builder.ToTable("OutsiderContactPeriods");
        builder.HasKey(e => e.Id);

        // Saving a second record for the same outsider, year and period fails on this index.
        builder.HasIndex(e => new { e.OutsiderId, e.ServiceYear, e.Period }).IsUnique();

        builder.HasOne(e => e.ResponsibleElder)
            .WithMany()
            .HasForeignKey(e => e.ResponsibleElderPublisherId)
            .OnDelete(DeleteBehavior.SetNull);

        // Indexes the nullable elder key used by the SetNull relationship above.
        builder.HasIndex(e => e.ResponsibleElderPublisherId);
    }
}
