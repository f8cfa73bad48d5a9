/*
 * Maps transfer records to the PublisherTransfers table, each tied to one publisher and deleted
 * with it by cascade.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

internal sealed class PublisherTransferEntityConfiguration
    : IEntityTypeConfiguration<PublisherTransferEntity>
{
    public void Configure(EntityTypeBuilder<PublisherTransferEntity> builder)
    {
        builder.ToTable("PublisherTransfers");
        builder.HasKey(e => e.Id);

        // IsOpen only reads ReturnDate, so it gets no column.
        builder.Ignore(e => e.IsOpen); // computed off ReturnDate

        // Admin bookkeeping.
        builder.Property(e => e.DestinationCongregation).IsRequired();
        builder.Property(e => e.SecretaryContact).IsRequired();
        builder.Property(e => e.Notes).IsRequired();

        builder.HasIndex(e => e.PublisherId);
        builder.HasOne(e => e.Publisher)
            .WithMany(p => p.Transfers)
            .HasForeignKey(e => e.PublisherId)
            .OnDelete(DeleteBehavior.Cascade);
        // Transfers whose publisher is soft-deleted are hidden from every query that does not call
        // IgnoreQueryFilters; the filter goes through the Publisher navigation.
        builder.HasQueryFilter(e => !e.Publisher.IsDeleted);
    }
}
