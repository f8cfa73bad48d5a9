/*
 * Maps monthly records to the MonthlyRecords table, keyed by Id, with the participation enum
 * stored as an integer.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

internal sealed class MonthlyRecordEntityConfiguration
    : IEntityTypeConfiguration<MonthlyRecordEntity>
{
    public void Configure(EntityTypeBuilder<MonthlyRecordEntity> builder)
    {
        builder.ToTable("MonthlyRecords");
        builder.HasKey(e => e.Id);

        // At most one record per card and service month, so a duplicate month on the same card
        // fails on save.
        builder.HasIndex(e => new { e.ServiceYearCardId, e.ServiceMonth }).IsUnique();

        builder.Property(e => e.Participation).HasConversion<int>();
    }
}
