/*
 * Maps inactive monthly records to the InactiveMonthlyRecords table and stores Participation as an
 * integer. The unique index on card and month rejects a second row for the same month of one card.
 * The relationship to the card and its cascade delete are configured on the card side.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

internal sealed class InactiveMonthlyRecordEntityConfiguration
    : IEntityTypeConfiguration<InactiveMonthlyRecordEntity>
{
    public void Configure(EntityTypeBuilder<InactiveMonthlyRecordEntity> builder)
    {
        builder.ToTable("InactiveMonthlyRecords");
        builder.HasKey(e => e.Id);

        builder.HasIndex(e => new { e.InactiveCardId, e.ServiceMonth })
            .IsUnique();

        builder.Property(e => e.Participation).HasConversion<int>();
    }
}
