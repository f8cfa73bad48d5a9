/*
 * Maps the service group a publisher was placed in for one service year while inactive to the
 * InactiveGroupAssignments table. The unique index on year and publisher allows at most one
 * assignment per publisher per year, so a second insert for the same pair fails in the database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// Record of a publisher having been placed in a service group while inactive.
/// </summary>
public sealed class InactiveGroupAssignmentEntity
{
    public int Id { get; set; }

    public int ServiceYearId { get; set; }

    public ServiceYearEntity ServiceYear { get; set; } = null!;

    public int PublisherId { get; set; }

    public PublisherEntity Publisher { get; set; } = null!;

    public int ServiceGroupId { get; set; }

    public ServiceGroupEntity ServiceGroup { get; set; } = null!;

    public DateTime CreatedAtUtc { get; set; }

    public DateTime UpdatedAtUtc { get; set; }
}

internal sealed class InactiveGroupAssignmentEntityConfiguration : IEntityTypeConfiguration<InactiveGroupAssignmentEntity>
{
    public void Configure(EntityTypeBuilder<InactiveGroupAssignmentEntity> builder)
    {
        builder.ToTable("InactiveGroupAssignments");
        builder.HasKey(e => e.Id);
        builder.HasIndex(e => new { e.ServiceYearId, e.PublisherId }).IsUnique();
        // A separate index is needed because the composite index starts with ServiceYearId and
        // cannot serve lookups by group alone.
        builder.HasIndex(e => e.ServiceGroupId);

        // Restrict blocks hard-deleting a service year while assignments reference it, whereas
        // deleting a publisher or a service group removes its assignments with it.
        builder.HasOne(e => e.ServiceYear)
            .WithMany()
            .HasForeignKey(e => e.ServiceYearId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(e => e.Publisher)
            .WithMany()
            .HasForeignKey(e => e.PublisherId)
            .OnDelete(DeleteBehavior.Cascade);

        builder.HasOne(e => e.ServiceGroup)
            .WithMany()
            .HasForeignKey(e => e.ServiceGroupId)
            .OnDelete(DeleteBehavior.Cascade);
    }
}
