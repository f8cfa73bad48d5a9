using JwPdfManagement.Documents.S21;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// One row per publisher ever loaded from an inactive card. Monthly detail
/// lives in <see cref="InactiveMonthlyRecordEntity"/> children. Active cards
/// are a separate table — inactive records are a distinct historical thing.
/// </summary>
public sealed class InactiveCardEntity
{
    public int Id { get; set; }

    /// <summary>
    /// At most one inactive card per publisher, because the relationship is one-to-one on this key.
    /// </summary>
    public int PublisherId { get; set; }

    public PublisherEntity Publisher { get; set; } = null!;

    /// <summary>Service year carried from the PDF, or null when none was printed.</summary>
    public int? OriginalYear { get; set; }

    public HopeDesignation? Hope { get; set; }

    public AppointmentType Appointments { get; set; }

    public string? TotalRemarks { get; set; }

    /// <summary>
    /// Stored as its integer value, so renumbering the enum's members changes how existing rows are
    /// read.
    /// </summary>
    public S21FormVersion FormVersion { get; set; }

    public string? SourcePdfPath { get; set; }

    public DateTime CreatedAtUtc { get; set; }

    public DateTime UpdatedAtUtc { get; set; }

    /// <summary>
    /// Soft delete. The query filter hides these rows, so a deleted card does not appear through
    /// normal queries.
    /// </summary>
    public bool IsDeleted { get; set; }

    public DateTime? DeletedAtUtc { get; set; }

    public List<InactiveMonthlyRecordEntity> Months { get; set; } = new();
}

internal sealed class InactiveCardEntityConfiguration : IEntityTypeConfiguration<InactiveCardEntity>
{
    public void Configure(EntityTypeBuilder<InactiveCardEntity> builder)
    {
        builder.ToTable("InactiveCards");
        builder.HasKey(e => e.Id);

        builder.Property(e => e.Appointments).HasConversion<int>();
        builder.Property(e => e.FormVersion).HasConversion<int>();

        // Deleting the publisher row removes the inactive card and, by the months cascade, its
        // monthly rows.
        builder.HasOne(e => e.Publisher)
            .WithOne(p => p.InactiveCard)
            .HasForeignKey<InactiveCardEntity>(e => e.PublisherId)
            .OnDelete(DeleteBehavior.Cascade);

        builder.HasMany(e => e.Months)
            .WithOne(m => m.InactiveCard)
            .HasForeignKey(m => m.InactiveCardId)
            .OnDelete(DeleteBehavior.Cascade);

        // Queries that must see deleted cards have to call IgnoreQueryFilters.
        builder.HasQueryFilter(e => !e.IsDeleted);
    }
}
