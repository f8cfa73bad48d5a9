/*
 * Caches parsed publisher details per PDF in the database, keyed by the lower-cased PDF path
 * relative to a root directory. LoadAll turns each stored row back into a Publisher with an
 * absolute path and the file size, write time and content hash kept beside it. It skips rows whose
 * schema version differs or whose JSON cannot be read. ApplyChanges takes new or changed entries
 * and removed keys, loads every affected row with one query, and commits all deletions and upserts
 * in a single SaveChanges.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

/// <summary>
/// SQLite-backed cache of parsed publisher records. Untracked queries (the hot read path) avoid
/// any change-tracker overhead; writes apply all upserts/removals in one SaveChanges.
/// </summary>
public sealed class EfPublisherCacheStore : IPublisherCacheStore
{
    /// <summary>
    /// Rows written with any other version are ignored by LoadAll and overwritten the next time
    /// their path is upserted, so bumping this number discards the existing cache.
    /// </summary>
    private const int CurrentSchemaVersion = 3;

    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.General);

    private readonly IDbContextFactory<CdmDbContext> _factory;
    private readonly string _root;

    public EfPublisherCacheStore(IDbContextFactory<CdmDbContext> factory, RootDirectory rootDirectory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        ArgumentNullException.ThrowIfNull(rootDirectory);

        _factory = factory;
        // The root is stored as a full path so that the relative and absolute conversions in both
        // methods start from the same base.
        _root = Path.GetFullPath(rootDirectory.Path);
    }

    public IReadOnlyDictionary<string, PublisherCacheEntry> LoadAll()
    {
        using CdmDbContext db = _factory.CreateDbContext();
        List<PublisherCacheEntity> rows = db.PublisherCache.AsNoTracking().ToList();

        Dictionary<string, PublisherCacheEntry> entries = new(rows.Count, StringComparer.Ordinal);
        foreach (PublisherCacheEntity row in rows)
        {
            if (row.SchemaVersion != CurrentSchemaVersion)
            {
                continue;
            }

            PublisherDetails? details;
            try
            {
                details = JsonSerializer.Deserialize<PublisherDetails>(row.DetailsJson, JsonOptions);
            }
            catch (JsonException)
            {
                continue; // corrupt row — skipped
            }

            if (details is null)
            {
                continue;
            }

            // Stored paths use '/' separators; for example, on Windows a root of C:\data and a
            // stored "group/a.pdf" give C:\data\group\a.pdf.
            string absolutePath = Path.GetFullPath(Path.Combine(_root, row.PdfPath.Replace('/', Path.DirectorySeparatorChar)));
            Publisher publisher = new(row.DisplayName, absolutePath, row.RelativeGroupPath, details);
            // Entries are keyed by the stored lower-cased path; the dictionary is ordinal, so
            // callers must lower-case their keys the same way to find an entry.
            entries[row.PdfPathLower] = new PublisherCacheEntry(row.FileSize, row.LastWriteTimeUtcTicks, row.ContentHash, publisher);
        }

        return entries;
    }

    public void ApplyChanges(IReadOnlyList<PublisherCacheEntry> upserts, IReadOnlyCollection<string> removedPathLowers)
    {
        ArgumentNullException.ThrowIfNull(upserts);
        ArgumentNullException.ThrowIfNull(removedPathLowers);

        // Nothing to change, so no context is opened.
        if (upserts.Count == 0 && removedPathLowers.Count == 0)
        {
            return;
        }

        // Resolve relative paths before opening the context.
        List<(PublisherCacheEntry Entry, string RelativePath, string RelativeLower)> prepared = new(upserts.Count);
        foreach (PublisherCacheEntry entry in upserts)
        {
            string relative = PublisherPaths.ToRelative(_root, entry.Publisher.PdfPath);
            prepared.Add((entry, relative, relative.ToLowerInvariant()));
        }

        // Removal keys and upsert keys go into one set so a single query fetches every row that
        // might be deleted or updated, with duplicates collapsed.
        HashSet<string> keys = new(removedPathLowers, StringComparer.Ordinal);
        foreach (var item in prepared)
        {
            keys.Add(item.RelativeLower);
        }

        List<string> keyList = keys.ToList();

        using CdmDbContext db = _factory.CreateDbContext();
        // The query is tracked so that Remove and the property changes below are saved; the
        // Contains call over a list is translated by EF Core into an IN filter.
        Dictionary<string, PublisherCacheEntity> existing = db.PublisherCache
            .Where(e => keyList.Contains(e.PdfPathLower))
            .ToDictionary(e => e.PdfPathLower, StringComparer.Ordinal);

        foreach (string removed in removedPathLowers)
        {
            if (existing.TryGetValue(removed, out PublisherCacheEntity? gone))
            {
                db.PublisherCache.Remove(gone);
            }
        }

        foreach (var item in prepared)
        {
            // A path with no existing row gets a new entity, and the unique index on PdfPathLower
            // keeps a path from being stored twice.
            if (!existing.TryGetValue(item.RelativeLower, out PublisherCacheEntity? row))
            {
                row = new PublisherCacheEntity();
                db.PublisherCache.Add(row);
            }

            Publisher publisher = item.Entry.Publisher;
            row.PdfPath = item.RelativePath;
            row.PdfPathLower = item.RelativeLower;
            // The identity hash is worked out from the details on every upsert, not taken from the
            // entry.
            row.IdentityHash = PublisherIdentity.ComputeHash(publisher.Details);
            row.FileSize = item.Entry.FileSize;
            row.LastWriteTimeUtcTicks = item.Entry.LastWriteTimeUtcTicks;
            row.ContentHash = item.Entry.ContentHash;
            row.SchemaVersion = CurrentSchemaVersion;
            row.DisplayName = publisher.DisplayName;
            row.RelativeGroupPath = publisher.RelativeGroupPath;
            row.DetailsJson = JsonSerializer.Serialize(publisher.Details, JsonOptions);
            row.CachedAtUtc = DateTime.UtcNow;
        }

        // A single SaveChanges applies all deletions and upserts together.
        db.SaveChanges();
    }
}
