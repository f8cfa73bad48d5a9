/*
 * Maps cached publisher data to the PublisherCache table: one row per PDF, with the file size,
 * write time and content hash beside the parsed details stored as JSON.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;

public sealed class PublisherCacheEntity
{
    public int Id { get; set; }
    public string PdfPathLower { get; set; } = "";
    public string PdfPath { get; set; } = "";
    public string IdentityHash { get; set; } = "";
    public long FileSize { get; set; }
    public long LastWriteTimeUtcTicks { get; set; }
    public string ContentHash { get; set; } = "";
    /// <summary>
    /// Tells the cache store whether DetailsJson was written in the layout it currently reads; rows
    /// with another value are skipped when loading.
    /// </summary>
    public int SchemaVersion { get; set; }
    public string DisplayName { get; set; } = "";
    public string RelativeGroupPath { get; set; } = "";
    public string DetailsJson { get; set; } = "";
    public DateTime CachedAtUtc { get; set; }
}

internal sealed class PublisherCacheEntityConfiguration : IEntityTypeConfiguration<PublisherCacheEntity>
{
    public void Configure(EntityTypeBuilder<PublisherCacheEntity> builder)
    {
        builder.ToTable("PublisherCache");
        builder.HasKey(e => e.Id);
        // Unique, because the cache store finds, replaces and deletes rows by this lower-cased
        // relative path.
        builder.HasIndex(e => e.PdfPathLower).IsUnique();
        // Not unique: several PDFs may produce the same identity hash, and the index only speeds
        // up lookups.
        builder.HasIndex(e => e.IdentityHash);
        builder.Property(e => e.PdfPathLower).IsRequired();
        builder.Property(e => e.PdfPath).IsRequired();
        builder.Property(e => e.IdentityHash).IsRequired();
        builder.Property(e => e.ContentHash).IsRequired();
        builder.Property(e => e.DisplayName).IsRequired();
        builder.Property(e => e.RelativeGroupPath).IsRequired();
        builder.Property(e => e.DetailsJson).IsRequired();
    }
}
