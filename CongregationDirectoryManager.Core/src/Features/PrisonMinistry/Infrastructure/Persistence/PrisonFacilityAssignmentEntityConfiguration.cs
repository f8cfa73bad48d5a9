/*
 * Configures the assignment table so the database enforces one person per row, no person twice at
 * one facility, and at most one coordinator per facility. Deleting either kind of person deletes
 * their assignments.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;

internal sealed class PrisonFacilityAssignmentEntityConfiguration
    : IEntityTypeConfiguration<PrisonFacilityAssignmentEntity>
{
    public void Configure(EntityTypeBuilder<PrisonFacilityAssignmentEntity> builder)
    {
        // The check compares the two null tests, so it passes only when one key is null and the
        // other is set.
        builder.ToTable("PrisonFacilityAssignments", t =>
            t.HasCheckConstraint(
                "CK_PrisonFacilityAssignments_OnePerson",
                "(\"PublisherId\" IS NULL) <> (\"ExternalPublisherId\" IS NULL)"));

        builder.HasKey(e => e.Id);

        builder.HasIndex(e => new { e.FacilityId, e.PublisherId }).IsUnique();
        builder.HasIndex(e => new { e.FacilityId, e.ExternalPublisherId }).IsUnique();

        // The filter limits uniqueness to coordinator rows, so any number of non-coordinator rows
        // may share a facility.
        builder.HasIndex(e => e.FacilityId)
               .IsUnique()
               .HasFilter("\"IsCoordinator\" = 1")
               .HasDatabaseName("IX_PrisonFacilityAssignments_FacilityId_Coordinator");

        builder.HasOne<PublisherEntity>(e => e.Publisher)
               .WithMany()
               .HasForeignKey(e => e.PublisherId)
               .OnDelete(DeleteBehavior.Cascade);

        builder.HasOne<ExternalPublisherEntity>(e => e.ExternalPublisher)
               .WithMany()
               .HasForeignKey(e => e.ExternalPublisherId)
               .OnDelete(DeleteBehavior.Cascade);

        // The composite indexes lead with FacilityId, so these cover lookups by person.
        builder.HasIndex(e => e.PublisherId);
        builder.HasIndex(e => e.ExternalPublisherId);
    }
}
