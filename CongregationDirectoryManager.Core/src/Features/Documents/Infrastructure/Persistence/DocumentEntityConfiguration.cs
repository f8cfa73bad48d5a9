/*
 * Maps the document tables for EF Core: Documents, its pages, and four join tables linking a
 * document to tags, publishers, outsiders and facilities. Every relationship cascades, so deleting
 * a document row removes its pages and links, and deleting a tag, publisher, outsider or facility
 * removes its links. A document hidden by the query filter keeps its pages and links, because the
 * cascade only runs when the row itself is deleted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Persistence;

internal sealed class DocumentEntityConfiguration : IEntityTypeConfiguration<DocumentEntity>
{
    public void Configure(EntityTypeBuilder<DocumentEntity> builder)
    {
        builder.ToTable("Documents");
        builder.HasKey(e => e.Id);

        builder.Property(e => e.Title).IsRequired();
        builder.Property(e => e.OriginalFileName).IsRequired();
        builder.Property(e => e.Extension).IsRequired();
        // The cap is 64 characters, which is exactly the length of a SHA-256 digest written as
        // hexadecimal.
        builder.Property(e => e.Sha256).IsRequired().HasMaxLength(64);

        // Not unique: several document rows may share a hash, and the index only speeds lookups by
        // it.
        builder.HasIndex(e => e.Sha256);
        builder.HasIndex(e => e.DocumentDate);

        // Pages depend on their document: deleting the document row deletes every page row
        // carrying its DocumentId.
        builder.HasMany(e => e.Pages).WithOne(p => p.Document)
            .HasForeignKey(p => p.DocumentId).OnDelete(DeleteBehavior.Cascade);
        builder.HasMany(e => e.DocumentTags).WithOne(dt => dt.Document)
            .HasForeignKey(dt => dt.DocumentId).OnDelete(DeleteBehavior.Cascade);
        builder.HasMany(e => e.DocumentPublishers).WithOne(dp => dp.Document)
            .HasForeignKey(dp => dp.DocumentId).OnDelete(DeleteBehavior.Cascade);
        builder.HasMany(e => e.DocumentOutsiders).WithOne(dox => dox.Document)
            .HasForeignKey(dox => dox.DocumentId).OnDelete(DeleteBehavior.Cascade);
        builder.HasMany(e => e.DocumentFacilities).WithOne(df => df.Document)
            .HasForeignKey(df => df.DocumentId).OnDelete(DeleteBehavior.Cascade);

        // Deleted documents are hidden from queries; delete = soft delete.
        builder.HasQueryFilter(e => !e.IsDeleted);
    }
}

internal sealed class DocumentPageEntityConfiguration : IEntityTypeConfiguration<DocumentPageEntity>
{
    public void Configure(EntityTypeBuilder<DocumentPageEntity> builder)
    {
        builder.ToTable("DocumentPages");
        builder.HasKey(e => e.Id);

        // IsRequired forbids NULL, not an empty string, so a page with no text still fits this
        // column.
        builder.Property(e => e.Text).IsRequired();
        // One row per physical page, so (DocumentId, PageNumber) is unique and lookups are direct.
        builder.HasIndex(e => new { e.DocumentId, e.PageNumber }).IsUnique();
    }
}

internal sealed class DocumentTagEntityConfiguration : IEntityTypeConfiguration<DocumentTagEntity>
{
    public void Configure(EntityTypeBuilder<DocumentTagEntity> builder)
    {
        builder.ToTable("DocumentTags");
        // The composite key lets a document carry a given tag at most once and needs no surrogate
        // Id.
        builder.HasKey(e => new { e.DocumentId, e.TagId });
        builder.HasOne(e => e.Tag).WithMany(t => t.DocumentTags)
            .HasForeignKey(e => e.TagId).OnDelete(DeleteBehavior.Cascade);
        // The key starts with DocumentId, so finding documents by tag alone needs this second
        // index; the Publisher, Outsider and Facility indexes below exist for the same reason.
        builder.HasIndex(e => e.TagId);
    }
}

internal sealed class DocumentPublisherEntityConfiguration : IEntityTypeConfiguration<DocumentPublisherEntity>
{
    public void Configure(EntityTypeBuilder<DocumentPublisherEntity> builder)
    {
        builder.ToTable("DocumentPublishers");
        builder.HasKey(e => new { e.DocumentId, e.PublisherId });
        // WithMany() takes no argument because the publisher side has no collection back to its
        // documents, unlike TagEntity.
        builder.HasOne(e => e.Publisher).WithMany().HasForeignKey(e => e.PublisherId).OnDelete(DeleteBehavior.Cascade);
        builder.HasIndex(e => e.PublisherId);
    }
}

internal sealed class DocumentOutsiderEntityConfiguration : IEntityTypeConfiguration<DocumentOutsiderEntity>
{
    public void Configure(EntityTypeBuilder<DocumentOutsiderEntity> builder)
    {
        builder.ToTable("DocumentOutsiders");
        builder.HasKey(e => new { e.DocumentId, e.OutsiderId });
        builder.HasOne(e => e.Outsider).WithMany().HasForeignKey(e => e.OutsiderId).OnDelete(DeleteBehavior.Cascade);
        builder.HasIndex(e => e.OutsiderId);
    }
}

internal sealed class DocumentFacilityEntityConfiguration : IEntityTypeConfiguration<DocumentFacilityEntity>
{
    public void Configure(EntityTypeBuilder<DocumentFacilityEntity> builder)
    {
        builder.ToTable("DocumentFacilities");
        builder.HasKey(e => new { e.DocumentId, e.FacilityId });
        builder.HasOne(e => e.Facility).WithMany().HasForeignKey(e => e.FacilityId).OnDelete(DeleteBehavior.Cascade);
        builder.HasIndex(e => e.FacilityId);
    }
}
