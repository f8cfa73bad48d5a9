using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

internal sealed class ServiceYearCardEntityConfiguration
    : IEntityTypeConfiguration<ServiceYearCardEntity>
{
    public void Configure(EntityTypeBuilder<ServiceYearCardEntity> builder)
    {
        builder.ToTable("ServiceYearCards");
        builder.HasKey(e => e.Id);

        // At most one card per Person and year; a soft-deleted card still holds its year's slot.
        builder.HasIndex(e => new { e.PublisherId, e.ServiceYearId }).IsUnique();

        builder.Property(e => e.Appointments).HasConversion<int>();
        builder.Property(e => e.FormVersion).HasConversion<int>();

        // Restrict: a service year that still holds cards can't be deleted.
        builder.HasOne(e => e.ServiceYear)
            .WithMany()
            .HasForeignKey(e => e.ServiceYearId)
            .OnDelete(DeleteBehavior.Restrict);

        // Restrict, not SetNull: a spare roster page must not drop its assigned cards.
        builder.HasOne(e => e.ServiceGroup)
            .WithMany()
            .HasForeignKey(e => e.ServiceGroupId)
            .OnDelete(DeleteBehavior.Restrict);

        // Indexed for the Restrict check and for looking up a page's cards.
        builder.HasIndex(e => e.ServiceGroupId);

        // Cascade: deleting a card removes its monthly records.
        builder.HasMany(e => e.Months)
            .WithOne(m => m.ServiceYearCard)
            .HasForeignKey(m => m.ServiceYearCardId)
            .OnDelete(DeleteBehavior.Cascade);

        // Archive visibility: soft-deleted cards are filtered out by default.
        builder.HasQueryFilter("CardSoftDelete", e => !e.IsDeleted);
    }
}
