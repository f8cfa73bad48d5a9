/*
 * Defines a tag and maps it to the Tags table, with uniqueness enforced on FoldedName rather than
 * on Name.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Persistence;

public sealed class TagEntity
{
    public int Id { get; set; }

    public string Name { get; set; } = "";

    public string FoldedName { get; set; } = "";

    public string? Color { get; set; }

    public DateTime CreatedAtUtc { get; set; }

    public DateTime UpdatedAtUtc { get; set; }

    public List<DocumentTagEntity> DocumentTags { get; set; } = [];
}

internal sealed class TagEntityConfiguration : IEntityTypeConfiguration<TagEntity>
{
    public void Configure(EntityTypeBuilder<TagEntity> builder)
    {
        builder.ToTable("Tags");
        builder.HasKey(e => e.Id);
        builder.Property(e => e.Name).IsRequired();
        builder.Property(e => e.FoldedName).IsRequired();
        // Two tags may differ in Name but not in FoldedName; since an empty string satisfies
        // IsRequired, at most one tag can keep the default empty FoldedName.
        builder.HasIndex(e => e.FoldedName).IsUnique();
    }
}
