/*
 * Maps monthly counts with a unique index, so each facility has at most one row per service year
 * and month; the link to the facility is configured from the facility side.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;

internal sealed class PrisonFacilityMonthlyCountEntityConfiguration
    : IEntityTypeConfiguration<PrisonFacilityMonthlyCountEntity>
{
    public void Configure(EntityTypeBuilder<PrisonFacilityMonthlyCountEntity> builder)
    {
        builder.ToTable("PrisonFacilityMonthlyCounts");
        builder.HasKey(e => e.Id);
        builder.HasIndex(e => new { e.FacilityId, e.ServiceYear, e.MonthOrdinal }).IsUnique();
    }
}
