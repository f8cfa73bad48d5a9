/*
 * Maps inmates with a required last name and links each one to an optional study-conductor
 * assignment.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;

internal sealed class PrisonInmateEntityConfiguration
    : IEntityTypeConfiguration<PrisonInmateEntity>
{
    public void Configure(EntityTypeBuilder<PrisonInmateEntity> builder)
    {
        builder.ToTable("PrisonInmates");
        builder.HasKey(e => e.Id);
        builder.Property(e => e.LastName).IsRequired();

        // SetNull keeps the inmate when the conductor's assignment is deleted, including when a
        // publisher removal cascades to that assignment.
        builder.HasOne(e => e.StudyConductor)
               .WithMany()
               .HasForeignKey(e => e.StudyConductorAssignmentId)
               .OnDelete(DeleteBehavior.SetNull);

        builder.HasIndex(e => e.StudyConductorAssignmentId);
    }
}
