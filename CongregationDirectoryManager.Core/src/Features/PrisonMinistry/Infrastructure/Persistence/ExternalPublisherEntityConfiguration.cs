/*
 * Maps outside publishers to the ExternalPublishers table, with Id as the key and both name
 * columns required.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;

internal sealed class ExternalPublisherEntityConfiguration
    : IEntityTypeConfiguration<ExternalPublisherEntity>
{
    public void Configure(EntityTypeBuilder<ExternalPublisherEntity> builder)
    {
        builder.ToTable("ExternalPublishers");
        builder.HasKey(e => e.Id);
        // Required means not null, so an empty string, which is the entity's default, still
        // passes.
        builder.Property(e => e.LastName).IsRequired();
        builder.Property(e => e.FirstName).IsRequired();
    }
}
