/*
 * Maps one month's supplement flags for an identity hash and service year to the
 * MonthlyServiceSupplements table.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

using JwPdfManagement.Documents.S21;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;

public sealed class MonthlyServiceSupplementEntity
{
    public int Id { get; set; }
    public string IdentityHash { get; set; } = "";
    public int ServiceYear { get; set; }
    public ServiceMonth ServiceMonth { get; set; }
    public bool NotSubmitted { get; set; }
    public bool FullTimeService { get; set; }
    public DateTime UpdatedAtUtc { get; set; }
}

internal sealed class MonthlyServiceSupplementEntityConfiguration : IEntityTypeConfiguration<MonthlyServiceSupplementEntity>
{
    public void Configure(EntityTypeBuilder<MonthlyServiceSupplementEntity> builder)
    {
        builder.ToTable("MonthlyServiceSupplements");
        builder.HasKey(e => e.Id);
        // This unique index matches the hash, year and month lookup in the store's Save, so each
        // month can have at most one row.
        builder.HasIndex(e => new { e.IdentityHash, e.ServiceYear, e.ServiceMonth }).IsUnique();
        builder.Property(e => e.IdentityHash).IsRequired();
        // The month is stored as its integer value, so changing the enum's numeric values would
        // change what existing rows mean.
        builder.Property(e => e.ServiceMonth).HasConversion<int>();
    }
}
