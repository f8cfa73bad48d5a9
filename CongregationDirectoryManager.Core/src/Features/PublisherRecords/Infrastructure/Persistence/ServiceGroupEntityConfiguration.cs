/*
 * Maps roster pages to the ServiceGroups table, keyed by Id, with uniqueness rules per service
 * year; a year that still holds pages can't be deleted, and both person links are optional and
 * nulled rather than cascaded.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

internal sealed class ServiceGroupEntityConfiguration
    : IEntityTypeConfiguration<ServiceGroupEntity>
{
    public void Configure(EntityTypeBuilder<ServiceGroupEntity> builder)
    {
        builder.ToTable("ServiceGroups");
        builder.HasKey(e => e.Id);

        // One roster page per year, and a SourcePath owned by a single year's roster.
        builder.HasIndex(e => new { e.ServiceYearId, e.Number }).IsUnique();
        // Unique per year only, so the same SourcePath may recur under a different ServiceYearId.
        builder.HasIndex(e => new { e.ServiceYearId, e.SourcePath }).IsUnique();

        builder.Property(e => e.SourcePath).IsRequired();

        builder.HasOne(e => e.ServiceYear)
            .WithMany()
            .HasForeignKey(e => e.ServiceYearId)
            .OnDelete(DeleteBehavior.Restrict);

        // Deleting a Person clears the roster's reference to them.
        builder.HasOne(e => e.Overseer)
            .WithMany()
            .HasForeignKey(e => e.OverseerPublisherId)
            .OnDelete(DeleteBehavior.SetNull);
        // The assistant link behaves like the overseer link: deleting that person keeps the page
        // and sets AssistantPublisherId to null.
        builder.HasOne(e => e.Assistant)
            .WithMany()
            .HasForeignKey(e => e.AssistantPublisherId)
            .OnDelete(DeleteBehavior.SetNull);
    }
}
