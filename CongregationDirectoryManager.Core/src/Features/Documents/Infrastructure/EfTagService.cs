/*
 * Keeps the tag list in the database through short-lived EF Core contexts: each public method
 * creates its own context from the factory, does one read or write and disposes it, so no tracked
 * state is shared between calls. Tags are matched by a folded name from DiacriticFolding, and
 * FindOrAdd is the lookup shared by GetOrCreate and by any caller that already holds a context and
 * saves it itself.
 */
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure;

/// <summary>
/// <see cref="ITagService"/> over EF Core. A tag is unique by its folded name, so "Świadectwo" and
/// "swiadectwo" are one tag.
/// </summary>
public sealed class EfTagService : ITagService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;

    public EfTagService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    public IReadOnlyList<TagWithCount> List()
    {
        using var db = _factory.CreateDbContext();
        // Counts are computed in the query and skip links to soft-deleted documents; the rows are
        // then brought into memory so the sort can use the current culture's case-insensitive
        // comparer.
        return db.Tags
            .Select(t => new { t.Id, t.Name, t.Color, Count = t.DocumentTags.Count(dt => !dt.Document.IsDeleted) })
            .AsEnumerable()
            .Select(t => new TagWithCount(new Tag(t.Id, t.Name, t.Color), t.Count))
            .OrderBy(t => t.Tag.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
    }

    public Tag GetOrCreate(string name)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(name);
        using var db = _factory.CreateDbContext();
        // The trimmed name is both stored and folded, so " Tag " and "Tag" resolve to the same
        // row; SaveChanges assigns a new tag's Id before it is copied out.
        var tag = FindOrAdd(db, name.Trim());
        db.SaveChanges();
        return new Tag(tag.Id, tag.Name, tag.Color);
    }

    public void Rename(int id, string name)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(name);
        using var db = _factory.CreateDbContext();
        var tag = db.Tags.Single(t => t.Id == id);
        tag.Name = name.Trim();
        // FoldedName is recomputed with every name change, or lookups by folded name would still
        // find the old spelling.
        tag.FoldedName = DiacriticFolding.Fold(tag.Name);
        tag.UpdatedAtUtc = DateTime.UtcNow;
        db.SaveChanges();
    }

    public void SetColor(int id, string? color)
    {
        using var db = _factory.CreateDbContext();
        var tag = db.Tags.Single(t => t.Id == id);
        tag.Color = color;
        tag.UpdatedAtUtc = DateTime.UtcNow;
        db.SaveChanges();
    }

    public void Delete(int id)
    {
        using var db = _factory.CreateDbContext();
        db.Tags.Where(t => t.Id == id).ExecuteDelete();
    }

    /// <summary>The tag with this folded name, tracked or stored, or a new one added to the context.</summary>
    internal static TagEntity FindOrAdd(CdmDbContext db, string name)
    {
        var folded = DiacriticFolding.Fold(name);
        // The tracked entities are checked first, so two adds of "Świadectwo" and "swiadectwo" in
        // one unsaved context return the same pending entity instead of adding two rows.
        var tag = db.Tags.Local.FirstOrDefault(t => t.FoldedName == folded)
                  ?? db.Tags.FirstOrDefault(t => t.FoldedName == folded);
        if (tag is null)
        {
            var now = DateTime.UtcNow;
            tag = new TagEntity { Name = name, FoldedName = folded, CreatedAtUtc = now, UpdatedAtUtc = now };
            db.Tags.Add(tag);
        }
        return tag;
    }
}
