/*
 * Maps pioneer analyses to the PioneerAnalyses table, stores the status override as a nullable
 * integer, and keeps at most one row per service year and publisher through a unique index.
 */
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

internal sealed class PioneerAnalysisEntityConfiguration : IEntityTypeConfiguration<PioneerAnalysisEntity>
{
    public void Configure(EntityTypeBuilder<PioneerAnalysisEntity> builder)
    {
        builder.ToTable("PioneerAnalyses");
        builder.HasKey(e => e.Id);

        builder.HasIndex(e => new { e.ServiceYearId, e.PublisherId }).IsUnique();

        builder.Property(e => e.StatusOverride).HasConversion<int?>();

        // Restrict blocks hard-deleting a service year while analyses point at it; deleting the
        // publisher removes its analyses instead.
        builder.HasOne(e => e.ServiceYear)
            .WithMany()
            .HasForeignKey(e => e.ServiceYearId)
            .OnDelete(DeleteBehavior.Restrict);

        builder.HasOne(e => e.Publisher)
            .WithMany()
            .HasForeignKey(e => e.PublisherId)
            .OnDelete(DeleteBehavior.Cascade);
    }
}
