using System.Security.Cryptography;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure;

/// <summary>
/// <see cref="IDocumentService"/> over EF Core: document rows, their pages, tags and links, with the
/// original files kept by the <see cref="IDocumentFileStore"/>. Each call runs on its own context.
/// </summary>
public sealed class EfDocumentService : IDocumentService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;
    private readonly IDocumentFileStore _files;

    public EfDocumentService(IDbContextFactory<CdmDbContext> factory, IDocumentFileStore files)
    {
        ArgumentNullException.ThrowIfNull(factory);
        ArgumentNullException.ThrowIfNull(files);
        _factory = factory;
        _files = files;
    }

    public IReadOnlyList<Document> List(DocumentListQuery query)
    {
        ArgumentNullException.ThrowIfNull(query);
        using var db = _factory.CreateDbContext();
        // Query filters are ignored so that the deleted state is chosen explicitly. DeletedOnly
        // wins over IncludeDeleted, and with neither set only live documents are listed.
        IQueryable<DocumentEntity> q = db.Documents.IgnoreQueryFilters();
        if (query.DeletedOnly) q = q.Where(d => d.IsDeleted);
        else if (!query.IncludeDeleted) q = q.Where(d => !d.IsDeleted);
        // A document matches when it has any of the chosen tags, not all of them.
        if (query.TagIds is { Count: > 0 } tagIds) q = q.Where(d => d.DocumentTags.Any(t => tagIds.Contains(t.TagId)));
        if (query.LinkedPublisherId is { } p) q = q.Where(d => d.DocumentPublishers.Any(l => l.PublisherId == p));
        if (query.LinkedOutsiderId is { } o) q = q.Where(d => d.DocumentOutsiders.Any(l => l.OutsiderId == o));
        if (query.LinkedFacilityId is { } f) q = q.Where(d => d.DocumentFacilities.Any(l => l.FacilityId == f));
        if (query.Kinds is { Count: > 0 } kinds) q = q.Where(d => kinds.Contains(d.Kind));
        // Both date bounds are inclusive.
        if (query.DateFrom is { } from) q = q.Where(d => d.DocumentDate >= from);
        if (query.DateTo is { } to) q = q.Where(d => d.DocumentDate <= to);
        // Results are ordered newest first by creation time.
        return Load(q.OrderByDescending(d => d.CreatedAtUtc), withPages: false);
    }

    public Document? Get(int id)
    {
        using var db = _factory.CreateDbContext();
        // Finds soft-deleted documents too; besides LoadForIndexing, it is the only read here that
        // loads pages.
        return Load(db.Documents.IgnoreQueryFilters().Where(d => d.Id == id), withPages: true).FirstOrDefault();
    }

    public async Task<Document> AddAsync(NewDocument request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        // The kind comes from the file's format; an unsupported format throws before any file is
        // read or row written.
        if (!SupportedDocumentFormats.TryGetKind(request.SourcePath, out var kind))
            throw new NotSupportedException($"Unsupported document format: {Path.GetFileName(request.SourcePath)}");

        var extension = "." + SupportedDocumentFormats.NormalizeExtension(request.SourcePath);
        string sha;
        await using (var stream = File.OpenRead(request.SourcePath))
        {
            // The whole file is hashed with SHA-256 and kept as lowercase hex, which is the form
            // FindBySha256 compares against.
            sha = Convert.ToHexStringLower(await SHA256.HashDataAsync(stream, cancellationToken));
        }

        var now = DateTime.UtcNow;
        int id;
        // The row is saved first, because its generated id names the staged file.
        using (var db = _factory.CreateDbContext())
        {
            var entity = new DocumentEntity
            {
                Title = request.Title,
                Kind = kind,
                OriginalFileName = Path.GetFileName(request.SourcePath),
                Extension = extension,
                HasOriginal = request.KeepOriginal,
                FileSizeBytes = new FileInfo(request.SourcePath).Length,
                Sha256 = sha,
                DocumentDate = request.DocumentDate,
                Notes = request.Notes,
                Status = ProcessingStatus.Pending,
                ForceOcr = request.ForceOcr,
                CreatedAtUtc = now,
                UpdatedAtUtc = now,
            };
            db.Documents.Add(entity);
            ApplyTags(db, entity, request.TagNames);
            ApplyPeople(entity, request.People);
            await db.SaveChangesAsync(cancellationToken);
            id = entity.Id;
        }

        // The original is staged even when it is not kept: processing reads it, then drops it.
        await _files.StageOriginalAsync(id, request.SourcePath, extension, cancellationToken);
        // Read back so that the returned Document carries its tags and links as stored.
        return Get(id)!;
    }

    public void UpdateMetadata(int id, DocumentMetadataUpdate update)
    {
        ArgumentNullException.ThrowIfNull(update);
        // A blank title throws. Title and notes are both trimmed, and blank notes are stored as
        // null.
        ArgumentException.ThrowIfNullOrWhiteSpace(update.Title);
        Mutate(id, d =>
        {
            d.Title = update.Title.Trim();
            d.DocumentDate = update.DocumentDate;
            d.Notes = string.IsNullOrWhiteSpace(update.Notes) ? null : update.Notes.Trim();
        });
    }

    public void SetTags(int id, IReadOnlyList<string> tagNames)
    {
        ArgumentNullException.ThrowIfNull(tagNames);
        using var db = _factory.CreateDbContext();
        // Single throws when the id does not exist; soft-deleted documents are found too.
        var entity = db.Documents.IgnoreQueryFilters().Include(d => d.DocumentTags).Single(d => d.Id == id);
        // Tags are replaced, not merged: all links are cleared and the given names applied again.
        entity.DocumentTags.Clear();
        ApplyTags(db, entity, tagNames);
        entity.UpdatedAtUtc = DateTime.UtcNow;
        db.SaveChanges();
    }

    public void SetPeople(int id, IReadOnlyList<LinkTarget> people)
    {
        ArgumentNullException.ThrowIfNull(people);
        using var db = _factory.CreateDbContext();
        var entity = db.Documents.IgnoreQueryFilters()
            .Include(d => d.DocumentPublishers).Include(d => d.DocumentOutsiders).Include(d => d.DocumentFacilities)
            .Single(d => d.Id == id);
        // All three link kinds are cleared and then rebuilt from the list, so anyone missing from
        // it is unlinked.
        entity.DocumentPublishers.Clear();
        entity.DocumentOutsiders.Clear();
        entity.DocumentFacilities.Clear();
        ApplyPeople(entity, people);
        entity.UpdatedAtUtc = DateTime.UtcNow;
        db.SaveChanges();
    }

    public void SetPageText(int id, int pageNumber, string text)
    {
        ArgumentNullException.ThrowIfNull(text);
        using var db = _factory.CreateDbContext();
        // Single throws when the document has no page with that number.
        var page = db.DocumentPages.Single(p => p.DocumentId == id && p.PageNumber == pageNumber);
        page.Text = text;
        // An edited page is marked Manual and loses its confidence, so DocumentUnitViewModel shows
        // it as corrected by hand with no confidence.
        page.Source = TextSource.Manual;
        page.Confidence = null;
        db.SaveChanges();
    }

    public void RequestProcessing(int id, bool forceOcr) => Mutate(id, d =>
    {
        // Puts the document back into Pending with the chosen OCR flag and clears the last error.
        d.Status = ProcessingStatus.Pending;
        d.ForceOcr = forceOcr;
        d.ProcessingError = null;
    });

    public void MarkRunning(int id) => Mutate(id, d => d.Status = ProcessingStatus.Running);

    public void CompleteProcessing(int id, IReadOnlyList<ProcessedPage> pages, int? meanConfidence)
    {
        ArgumentNullException.ThrowIfNull(pages);
        using var db = _factory.CreateDbContext();
        var entity = db.Documents.IgnoreQueryFilters().Include(d => d.Pages).Single(d => d.Id == id);
        // Pages are replaced as a whole, and PageCount follows the new list, so an empty list
        // gives 0.
        entity.Pages.Clear();
        entity.Pages.AddRange(pages.Select(p => new DocumentPageEntity
        {
            PageNumber = p.PageNumber,
            Label = p.Label,
            Text = p.Text,
            Source = p.Source,
            Confidence = p.Confidence,
        }));
        entity.PageCount = pages.Count;
        entity.OcrMeanConfidence = meanConfidence;
        entity.Status = ProcessingStatus.Done;
        entity.ProcessingError = null;
        // ProcessedAtUtc and UpdatedAtUtc share one timestamp.
        entity.ProcessedAtUtc = entity.UpdatedAtUtc = DateTime.UtcNow;
        db.SaveChanges();
    }

    public void FailProcessing(int id, string error) => Mutate(id, d =>
    {
        d.Status = ProcessingStatus.Failed;
        d.ProcessingError = error;
        d.ProcessedAtUtc = DateTime.UtcNow;
    });

    public IReadOnlyList<int> ListPendingIds()
    {
        using var db = _factory.CreateDbContext();
        // Lowest id first. There is no IgnoreQueryFilters here, so the context's query filters
        // apply.
        return db.Documents.Where(d => d.Status == ProcessingStatus.Pending).OrderBy(d => d.Id).Select(d => d.Id).ToList();
    }

    public int ResetRunningToPending()
    {
        using var db = _factory.CreateDbContext();
        // A bulk update that runs in the database without loading rows; it returns how many
        // documents were reset and leaves UpdatedAtUtc unchanged.
        return db.Documents.IgnoreQueryFilters().Where(d => d.Status == ProcessingStatus.Running)
            .ExecuteUpdate(s => s.SetProperty(d => d.Status, ProcessingStatus.Pending));
    }

    public void Delete(int id) => Mutate(id, d =>
    {
        // Soft delete: the row stays, and List shows it only with DeletedOnly or IncludeDeleted.
        d.IsDeleted = true;
        d.DeletedAtUtc = DateTime.UtcNow;
    });

    public void Restore(int id) => Mutate(id, d =>
    {
        d.IsDeleted = false;
        d.DeletedAtUtc = null;
    });

    public void DeletePermanently(int id)
    {
        using (var db = _factory.CreateDbContext())
        {
            // The row is removed in the database first, then every stored file for that id.
            db.Documents.IgnoreQueryFilters().Where(d => d.Id == id).ExecuteDelete();
        }
        _files.DeleteAll(id);
    }

    public Document? FindBySha256(string sha256)
    {
        using var db = _factory.CreateDbContext();
        // When several documents share the hash, the one with the lowest id is returned.
        return Load(db.Documents.Where(d => d.Sha256 == sha256).OrderBy(d => d.Id).Take(1), withPages: false).FirstOrDefault();
    }

    public int CountDeleted()
    {
        using var db = _factory.CreateDbContext();
        return db.Documents.IgnoreQueryFilters().Count(d => d.IsDeleted);
    }

    public int CountForPublisher(int publisherId)
    {
        using var db = _factory.CreateDbContext();
        return db.Documents.Count(d => d.DocumentPublishers.Any(l => l.PublisherId == publisherId));
    }

    public int CountForOutsider(int outsiderId)
    {
        using var db = _factory.CreateDbContext();
        return db.Documents.Count(d => d.DocumentOutsiders.Any(l => l.OutsiderId == outsiderId));
    }

    public int CountForFacility(int facilityId)
    {
        using var db = _factory.CreateDbContext();
        return db.Documents.Count(d => d.DocumentFacilities.Any(l => l.FacilityId == facilityId));
    }

    public IReadOnlyList<LinkTarget> ListFacilityTargets()
    {
        using var db = _factory.CreateDbContext();
        // Ordered by name in the database; the projection to LinkTarget runs in memory after
        // AsEnumerable.
        return db.PrisonFacilities.OrderBy(f => f.Name).AsEnumerable()
            .Select(f => new LinkTarget(LinkTargetKind.Facility, f.Id, f.Name)).ToList();
    }

    /// <summary>
    /// Gives zero when no publisher has that identity hash.
    /// </summary>
    public int CountForPublisherKey(string identityHash) =>
        FindPublisherTarget(identityHash) is { } target ? CountForPublisher(target.Id) : 0;

    public LinkTarget? FindPublisherTarget(string identityHash)
    {
        using var db = _factory.CreateDbContext();
        return db.Publishers.Where(p => p.IdentityHash == identityHash).AsEnumerable()
            .Select(p => new LinkTarget(LinkTargetKind.Publisher, p.Id, p.DisplayName)).FirstOrDefault();
    }

    public IReadOnlyList<LinkTarget> ListLinkTargets(int serviceYear)
    {
        using var db = _factory.CreateDbContext();
        var publishers = db.Publishers.AsEnumerable()
            .Select(p => new LinkTarget(LinkTargetKind.Publisher, p.Id, p.DisplayName));
        var outsiders = db.Outsiders.AsEnumerable()
            .Select(o => new LinkTarget(LinkTargetKind.Outsider, o.Id, o.FullName));
        // Publishers and outsiders are merged and sorted by name in the current culture, ignoring
        // case; facilities follow in their own name order.
        return publishers.Concat(outsiders)
            .OrderBy(t => t.DisplayName, StringComparer.CurrentCultureIgnoreCase)
            .Concat(ListFacilityTargets())
            .ToList();
    }

    public IReadOnlyList<IndexableDocument> LoadForIndexing(IReadOnlyList<int> ids)
    {
        ArgumentNullException.ThrowIfNull(ids);
        using var db = _factory.CreateDbContext();
        // Null notes become an empty string and tags become their names for the index entry.
        return Load(db.Documents.Where(d => ids.Contains(d.Id)), withPages: true)
            .Select(d => new IndexableDocument(d.Id, d.Title, d.Notes ?? "", d.Tags.Select(t => t.Name).ToList(),
                d.People, d.DocumentDate, d.Kind, d.Status, d.Pages))
            .ToList();
    }

    public IReadOnlyList<int> ListAllIndexableIds()
    {
        using var db = _factory.CreateDbContext();
        return db.Documents.OrderBy(d => d.Id).Select(d => d.Id).ToList();
    }

    public long StoreSizeBytes() => _files.TotalSizeBytes();

    private void Mutate(int id, Action<DocumentEntity> change)
    {
        using var db = _factory.CreateDbContext();
        // Single throws when no document has the id; soft-deleted documents are included.
        var entity = db.Documents.IgnoreQueryFilters().Single(d => d.Id == id);
        change(entity);
        entity.UpdatedAtUtc = DateTime.UtcNow;
        db.SaveChanges();
    }

    /// <summary>Links the names to tags, creating the missing ones; names differing only in diacritics or case are one tag.</summary>
    private static void ApplyTags(CdmDbContext db, DocumentEntity entity, IEnumerable<string> names)
    {
        // Names are trimmed, empty ones dropped, and duplicates by folded form removed with the
        // first kept, so " Faktura" and "faktura" link a single tag.
        foreach (var name in names.Select(n => n.Trim()).Where(n => n.Length > 0)
                     .DistinctBy(DiacriticFolding.Fold))
        {
            var tag = EfTagService.FindOrAdd(db, name);
            entity.DocumentTags.Add(new DocumentTagEntity { Tag = tag });
        }
    }

    private static void ApplyPeople(DocumentEntity entity, IEnumerable<LinkTarget> people)
    {
        // A target repeated by PersonKey is linked once, and each kind goes to its own link
        // collection.
        foreach (var target in people.DistinctBy(p => p.PersonKey))
        {
            switch (target.Kind)
            {
                case LinkTargetKind.Publisher: entity.DocumentPublishers.Add(new DocumentPublisherEntity { PublisherId = target.Id }); break;
                case LinkTargetKind.Outsider: entity.DocumentOutsiders.Add(new DocumentOutsiderEntity { OutsiderId = target.Id }); break;
                case LinkTargetKind.Facility: entity.DocumentFacilities.Add(new DocumentFacilityEntity { FacilityId = target.Id }); break;
            }
        }
    }

    private static List<Document> Load(IQueryable<DocumentEntity> query, bool withPages)
    {
        // Split queries load each included collection in its own query instead of one joined
        // result; rows are not tracked, since the context ends with the call.
        query = query.IgnoreQueryFilters().AsNoTracking().AsSplitQuery()
            .Include(d => d.DocumentTags).ThenInclude(t => t.Tag)
            .Include(d => d.DocumentPublishers).ThenInclude(l => l.Publisher)
            .Include(d => d.DocumentOutsiders).ThenInclude(l => l.Outsider)
            .Include(d => d.DocumentFacilities).ThenInclude(l => l.Facility);
        if (withPages) query = query.Include(d => d.Pages);
        // The mapping to Document runs in memory after the query.
        return query.AsEnumerable().Select(ToDomain).ToList();
    }

    private static Document ToDomain(DocumentEntity e)
    {
        // Publishers and outsiders are flagged IsMissing when their record is soft-deleted;
        // facilities are never flagged.
        List<LinkTarget> people =
        [
            .. e.DocumentPublishers.Select(l => new LinkTarget(LinkTargetKind.Publisher, l.PublisherId, l.Publisher.DisplayName) { IsMissing = l.Publisher.IsDeleted }),
            .. e.DocumentOutsiders.Select(l => new LinkTarget(LinkTargetKind.Outsider, l.OutsiderId, l.Outsider.FullName) { IsMissing = l.Outsider.IsDeleted }),
            .. e.DocumentFacilities.Select(l => new LinkTarget(LinkTargetKind.Facility, l.FacilityId, l.Facility.Name)),
        ];
        // Tags sort by name in the current culture, ignoring case, and pages by number, whatever
        // order the database returned.
        var tags = e.DocumentTags.Select(t => new Tag(t.Tag.Id, t.Tag.Name, t.Tag.Color))
            .OrderBy(t => t.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
        var pages = e.Pages.OrderBy(p => p.PageNumber)
            .Select(p => new DocumentPage(p.PageNumber, p.Label, p.Text, p.Source, p.Confidence)).ToList();
        return new Document(e.Id, e.Title, e.OriginalFileName, e.Extension, e.Kind, e.HasOriginal, e.Sha256,
            e.FileSizeBytes, e.PageCount, e.DocumentDate, e.Notes, e.Status, e.ProcessingError, e.OcrMeanConfidence,
            e.ForceOcr, e.ProcessedAtUtc, people, tags, e.CreatedAtUtc, e.UpdatedAtUtc, e.IsDeleted, pages);
    }
}
