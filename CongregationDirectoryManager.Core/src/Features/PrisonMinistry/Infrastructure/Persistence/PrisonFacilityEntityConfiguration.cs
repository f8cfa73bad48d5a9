/*
 * Maps facilities with a required name and makes each facility own its assignments, inmates and
 * monthly counts, so deleting a facility deletes all three.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;

internal sealed class PrisonFacilityEntityConfiguration
    : IEntityTypeConfiguration<PrisonFacilityEntity>
{
    public void Configure(EntityTypeBuilder<PrisonFacilityEntity> builder)
    {
        builder.ToTable("PrisonFacilities");
        builder.HasKey(e => e.Id);
        builder.Property(e => e.Name).IsRequired();

        builder.HasMany(e => e.Assignments)
               .WithOne(a => a.Facility)
               .HasForeignKey(a => a.FacilityId)
               .OnDelete(DeleteBehavior.Cascade);

        // The inmate and monthly-count links to their facility are declared only here, not in
        // those types' own configurations.
        builder.HasMany(e => e.Inmates)
               .WithOne(i => i.Facility)
               .HasForeignKey(i => i.FacilityId)
               .OnDelete(DeleteBehavior.Cascade);

        builder.HasMany(e => e.MonthlyCounts)
               .WithOne(c => c.Facility)
               .HasForeignKey(c => c.FacilityId)
               .OnDelete(DeleteBehavior.Cascade);
    }
}
