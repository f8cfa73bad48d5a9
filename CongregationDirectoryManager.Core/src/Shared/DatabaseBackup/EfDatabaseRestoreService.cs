/*
 * Restores a backup archive into the application's database through EF Core, in an order that
 * respects every foreign key. OpenAsync reads the archive into a RestoreSession. ProjectAsync
 * previews per-entry insert and skip counts without writing. RestoreAsync does the following in
 * sequence: it snapshots the database file, then clears tables if asked, then inserts rows
 * parent-first inside one transaction, commits, and only then touches document files and the
 * search index. A single set of natural-key strings built by KeyOf drives both the preview counts
 * and the rule that skips rows already present or repeated.
 */
using CongregationDirectoryManager.Core.Features.CircuitOverseer.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Restores a backup through EF Core. Rows are matched on their natural keys (the identity hash, the year,
/// the name…): <see cref="RestoreMode.Merge"/> inserts only the rows the database lacks, while
/// <see cref="RestoreMode.Replace"/> first empties every table the backup covers (settings stay). A
/// snapshot of the database file is taken beside it before anything is written.
/// </summary>
public sealed class EfDatabaseRestoreService : IDatabaseRestoreService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;
    private readonly string _databasePath;
    /// <summary>
    /// Used only to take the pre-restore snapshot before any write.
    /// </summary>
    private readonly IDatabaseRecoveryService _recovery;
    /// <summary>
    /// Deletes the stored files of documents removed by a Replace, and receives the original files
    /// streamed out of the archive.
    /// </summary>
    private readonly IDocumentFileStore _files;
    /// <summary>
    /// Rebuilt in full after a Replace; a Merge uses _indexer instead, one document at a time.
    /// </summary>
    private readonly IDocumentSearchIndex _searchIndex;
    private readonly IDocumentIndexer _indexer;

    public EfDatabaseRestoreService(
        IDbContextFactory<CdmDbContext> factory,
        string databasePath,
        IDatabaseRecoveryService recovery,
        IDocumentFileStore files,
        IDocumentSearchIndex searchIndex,
        IDocumentIndexer indexer)
    {
        _factory = factory;
        _databasePath = databasePath;
        _recovery = recovery;
        _files = files;
        _searchIndex = searchIndex;
        _indexer = indexer;
    }

    /// <summary>
    /// The path and password are kept in the session because RestoreAsync reopens the archive later
    /// to stream document files; only the parsed data is read here.
    /// </summary>
    public async Task<RestoreSession> OpenAsync(string backupPath, string? password, CancellationToken cancellationToken = default) =>
        new(await BackupReader.ReadAsync(backupPath, password, cancellationToken).ConfigureAwait(false), backupPath, password);

    /// <summary>
    /// Read-only preview: nothing is written and no transaction is opened.
    /// </summary>
    public async Task<RestoreProjection> ProjectAsync(RestoreSession session, RestoreMode mode, CancellationToken cancellationToken = default)
    {
        await using var db = await _factory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false);
        // A Replace would empty every covered table, so the database counts as holding no keys and
        // every distinct backup row is projected as an insert.
        var existing = mode == RestoreMode.Replace ? [] : await ExistingKeysAsync(db, cancellationToken).ConfigureAwait(false);
        return Project(session.Archive.Data, mode, existing);
    }

    public async Task<RestoreProjection> RestoreAsync(
        RestoreSession session,
        RestoreMode mode,
        IProgress<int>? progress,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(session);
        var data = session.Archive.Data;
        // Runs before the context and transaction exist, so a failing snapshot leaves the database
        // untouched.
        await _recovery.SnapshotAsync(SqliteDatabaseFile.PreRestorePath(_databasePath), cancellationToken).ConfigureAwait(false);
        // Progress moves in fixed steps (10, 40, 70, 100) rather than per row.
        progress?.Report(10);

        await using var db = await _factory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false);
        // The clear and every insert share this transaction; if anything throws before the commit,
        // disposing the uncommitted transaction rolls it all back, including the Replace deletes.
        await using var transaction = await db.Database.BeginTransactionAsync(cancellationToken).ConfigureAwait(false);
        // Ids of documents deleted by the clear; their files are removed only after the commit, so
        // a rolled-back restore never loses files.
        var removedDocuments = new List<int>();
        if (mode == RestoreMode.Replace)
            removedDocuments = await ClearAsync(db, cancellationToken).ConfigureAwait(false);
        // In Merge mode the keys are read inside the transaction, so they match the state the
        // inserts will see.
        var existing = mode == RestoreMode.Replace ? [] : await ExistingKeysAsync(db, cancellationToken).ConfigureAwait(false);
        // Computed before any insert; Project works on a copy, so the additions IsNew makes to
        // existing below do not change the returned counts.
        var projection = Project(data, mode, existing);
        // Adds the row's key and returns false when it was already there, so a row in the database
        // is skipped and a key repeated in the backup is inserted only at its first occurrence. In
        // the filters below it is called last, after the parent checks, so a row whose parents do
        // not resolve does not consume its key.
        bool IsNew(object row) => existing.Add(KeyOf(row));

        foreach (var y in data.ServiceYears.Where(IsNew))
            db.ServiceYears.Add(new ServiceYearEntity
            {
                Year = y.Year, Origin = y.Origin,
                MidweekMeetingDay = y.MidweekMeetingDay, MidweekMeetingTime = y.MidweekMeetingTime,
                WeekendMeetingDay = y.WeekendMeetingDay, WeekendMeetingTime = y.WeekendMeetingTime,
                JanuaryMidweekMeetingDay = y.JanuaryMidweekMeetingDay, JanuaryMidweekMeetingTime = y.JanuaryMidweekMeetingTime,
                JanuaryWeekendMeetingDay = y.JanuaryWeekendMeetingDay, JanuaryWeekendMeetingTime = y.JanuaryWeekendMeetingTime,
                CreatedAtUtc = y.CreatedAtUtc, IsDeleted = y.IsDeleted, DeletedAtUtc = y.DeletedAtUtc,
            });
        // Contacts and transfers are built as child collections of the publisher, so EF fills
        // their foreign keys when it saves.
        foreach (var p in data.Publishers.Where(IsNew))
            db.Publishers.Add(new PublisherEntity
            {
                IdentityHash = p.IdentityHash, PersonName = p.PersonName, DisplayName = p.DisplayName,
                DateOfBirth = p.DateOfBirth, DateOfBaptism = p.DateOfBaptism, Gender = p.Gender, Address = p.Address,
                Phones = p.Phones.Select(v => new ContactPhoneEntity { Value = v }).ToList(),
                Emails = p.Emails.Select(v => new ContactEmailEntity { Value = v }).ToList(),
                EmergencyContacts = p.EmergencyContacts.Select(c => new EmergencyContactEntity { Name = c.Name, Phone = c.Phone }).ToList(),
                Transfers = p.Transfers.Select(t => new PublisherTransferEntity
                {
                    TransferDate = t.TransferDate, LastServiceYear = t.LastServiceYear, LastServiceMonth = t.LastServiceMonth,
                    DestinationCongregation = t.DestinationCongregation, SecretaryContact = t.SecretaryContact, Notes = t.Notes,
                    DocumentsSentDate = t.DocumentsSentDate, WasInactive = t.WasInactive, ReturnDate = t.ReturnDate,
                    ReturnServiceYear = t.ReturnServiceYear, ReturnServiceMonth = t.ReturnServiceMonth,
                    CreatedAtUtc = t.CreatedAtUtc, UpdatedAtUtc = t.UpdatedAtUtc,
                }).ToList(),
                CreatedAtUtc = p.CreatedAtUtc, UpdatedAtUtc = p.UpdatedAtUtc, IsDeleted = p.IsDeleted, DeletedAtUtc = p.DeletedAtUtc,
            });
        // The key has no fields, so at most one overseer row is added, and none in Merge mode when
        // one already exists; the fixed SingletonId matches that.
        foreach (var c in data.CircuitOverseer.Where(IsNew))
            db.CircuitOverseers.Add(new CircuitOverseerEntity
            {
                Id = CircuitOverseerEntity.SingletonId, Name = c.Name, Phone = c.Phone, Email = c.Email, Address = c.Address,
                CreatedAtUtc = c.CreatedAtUtc, UpdatedAtUtc = c.UpdatedAtUtc,
            });
        foreach (var o in data.Outsiders.Where(IsNew))
            db.Outsiders.Add(new OutsiderEntity
            {
                FullName = o.FullName, RemovalDate = o.RemovalDate, Notes = o.Notes, ContactInfo = o.ContactInfo,
                CreatedAtUtc = o.CreatedAtUtc, UpdatedAtUtc = o.UpdatedAtUtc, IsDeleted = o.IsDeleted, DeletedAtUtc = o.DeletedAtUtc,
            });
        // FoldedName uses the same DiacriticFolding.Fold as the tag key and the document-tag
        // lookup, so two backup tags whose names fold alike yield only the first.
        foreach (var t in data.Tags.Where(IsNew))
            db.Tags.Add(new TagEntity
            {
                Name = t.Name, FoldedName = DiacriticFolding.Fold(t.Name), Color = t.Color,
                CreatedAtUtc = t.CreatedAtUtc, UpdatedAtUtc = t.UpdatedAtUtc,
            });
        // Blank turns empty optional strings into null; the lookup below maps a null
        // HomeCongregation back to an empty string when building its key.
        foreach (var p in data.ExternalPublishers.Where(IsNew))
            db.ExternalPublishers.Add(new ExternalPublisherEntity
            {
                LastName = p.LastName, FirstName = p.FirstName, HomeCongregation = Blank(p.HomeCongregation),
                Phone = Blank(p.Phone), Email = Blank(p.Email), Notes = Blank(p.Notes),
                CreatedAtUtc = p.CreatedAtUtc, UpdatedAtUtc = p.UpdatedAtUtc,
            });
        // First save: years, publishers, outsiders, tags and external publishers get generated
        // ids, which every later row needs.
        await db.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
        progress?.Report(40);

        // IgnoreQueryFilters lets rows that global query filters hide, such as soft-deleted years
        // and publishers, still serve as parents.
        var yearId = await db.ServiceYears.IgnoreQueryFilters().ToDictionaryAsync(y => y.Year, y => y.Id, cancellationToken).ConfigureAwait(false);
        var publisherId = await db.Publishers.IgnoreQueryFilters().ToDictionaryAsync(p => p.IdentityHash, p => p.Id, cancellationToken).ConfigureAwait(false);
        // Returns null for a null or unknown hash, so optional person links such as a group
        // overseer are left empty instead of the whole row being skipped.
        int? Publisher(string? hash) => hash is not null && publisherId.TryGetValue(hash, out var id) ? id : null;
        // A group whose year is not in the database is skipped.
        foreach (var g in data.ServiceGroups.Where(g => yearId.ContainsKey(g.Year) && IsNew(g)))
            db.ServiceGroups.Add(new ServiceGroupEntity
            {
                ServiceYearId = yearId[g.Year], Number = g.Number, OverseerPublisherId = Publisher(g.OverseerIdentityHash),
                AssistantPublisherId = Publisher(g.AssistantIdentityHash), SourcePath = g.SourcePath,
                CreatedAtUtc = g.CreatedAtUtc, UpdatedAtUtc = g.UpdatedAtUtc,
            });
        // Second save gives groups their ids, needed by cards and inactive group assignments.
        await db.SaveChangesAsync(cancellationToken).ConfigureAwait(false);

        // The navigation to ServiceYear yields the (Year, Number) key; the query is materialised
        // first and then turned into a dictionary in memory.
        var groupId = (await db.ServiceGroups.IgnoreQueryFilters().Select(g => new { g.ServiceYear.Year, g.Number, g.Id })
            .ToListAsync(cancellationToken).ConfigureAwait(false)).ToDictionary(g => (g.Year, g.Number), g => g.Id);
        var outsiderId = (await db.Outsiders.IgnoreQueryFilters().ToListAsync(cancellationToken).ConfigureAwait(false))
            .ToDictionary(o => (o.FullName, o.RemovalDate), o => o.Id);
        // No IgnoreQueryFilters here: only tags the query returns can be linked to documents.
        var tagId = await db.Tags.ToDictionaryAsync(t => t.FoldedName, t => t.Id, cancellationToken).ConfigureAwait(false);
        var externalId = (await db.ExternalPublishers.ToListAsync(cancellationToken).ConfigureAwait(false))
            .ToDictionary(p => (p.LastName, p.FirstName, p.HomeCongregation ?? ""), p => p.Id);
        // Null when the reference is null or names no stored external publisher; the key is
        // (LastName, FirstName, HomeCongregation) as the reference gives it.
        int? External(ExternalPublisherRefDto? r) =>
            r is not null && externalId.TryGetValue((r.LastName, r.FirstName, r.HomeCongregation), out var id) ? id : null;
        // Year-scoped publisher rows need both parents; for example, a card for a publisher hash
        // that is absent from the database is skipped.
        bool Known(string hash, int year) => publisherId.ContainsKey(hash) && yearId.ContainsKey(year);

        // A card whose GroupNumber is null is inserted without a group.
        foreach (var c in data.ServiceYearCards.Where(c => Known(c.PublisherIdentityHash, c.Year) && IsNew(c)))
            db.ServiceYearCards.Add(new ServiceYearCardEntity
            {
                PublisherId = publisherId[c.PublisherIdentityHash], ServiceYearId = yearId[c.Year],
                ServiceGroupId = c.GroupNumber is { } number ? groupId.GetValueOrDefault((c.Year, number)) : null,
                Hope = c.Hope, Appointments = c.Appointments, TotalRemarks = c.TotalRemarks,
                PioneerServiceStartMonth = c.PioneerServiceStartMonth, PioneerServiceEndMonth = c.PioneerServiceEndMonth,
                ServiceStartMonth = c.ServiceStartMonth, ServiceEndMonth = c.ServiceEndMonth,
                ServiceResumeMonth = c.ServiceResumeMonth, RemovalMonth = c.RemovalMonth, FormVersion = c.FormVersion,
                CorrectedFromYear = c.CorrectedFromYear, SourcePdfPath = c.SourcePdfPath,
                Months = c.Months.Select(m => new MonthlyRecordEntity
                {
                    ServiceMonth = m.ServiceMonth, Participation = m.Participation, BibleStudies = m.BibleStudies,
                    AuxiliaryPioneer = m.AuxiliaryPioneer, Hours = m.Hours, Remarks = m.Remarks,
                    IllnessDays = m.IllnessDays, VacationDays = m.VacationDays,
                    OtherActivityHours = m.OtherActivityHours, OtherActivityDescription = m.OtherActivityDescription,
                }).ToList(),
                IsDeleted = c.IsDeleted, DeletedAtUtc = c.DeletedAtUtc,
            });
        // Inactive cards depend only on the publisher, and their key holds only the publisher
        // hash, so each publisher gets at most one.
        foreach (var c in data.InactiveCards.Where(c => publisherId.ContainsKey(c.PublisherIdentityHash) && IsNew(c)))
            db.InactiveCards.Add(new InactiveCardEntity
            {
                PublisherId = publisherId[c.PublisherIdentityHash], OriginalYear = c.OriginalYear, Hope = c.Hope,
                Appointments = c.Appointments, TotalRemarks = c.TotalRemarks, FormVersion = c.FormVersion,
                SourcePdfPath = c.SourcePdfPath,
                Months = c.Months.Select(m => new InactiveMonthlyRecordEntity
                {
                    ServiceMonth = m.ServiceMonth, Participation = m.Participation, BibleStudies = m.BibleStudies,
                    AuxiliaryPioneer = m.AuxiliaryPioneer, Hours = m.Hours, Remarks = m.Remarks,
                    IllnessDays = m.IllnessDays, VacationDays = m.VacationDays,
                    OtherActivityHours = m.OtherActivityHours, OtherActivityDescription = m.OtherActivityDescription,
                }).ToList(),
                CreatedAtUtc = c.CreatedAtUtc, UpdatedAtUtc = c.UpdatedAtUtc, IsDeleted = c.IsDeleted, DeletedAtUtc = c.DeletedAtUtc,
            });
        // Needs the publisher, the year and the group for (Year, GroupNumber); if any of them is
        // missing, the assignment is skipped.
        foreach (var a in data.InactiveGroupAssignments.Where(a => Known(a.PublisherIdentityHash, a.Year)
                     && groupId.ContainsKey((a.Year, a.GroupNumber)) && IsNew(a)))
            db.InactiveGroupAssignments.Add(new InactiveGroupAssignmentEntity
            {
                ServiceYearId = yearId[a.Year], PublisherId = publisherId[a.PublisherIdentityHash],
                ServiceGroupId = groupId[(a.Year, a.GroupNumber)], CreatedAtUtc = a.CreatedAtUtc, UpdatedAtUtc = a.UpdatedAtUtc,
            });
        foreach (var a in data.PioneerAnalyses.Where(a => Known(a.PublisherIdentityHash, a.Year) && IsNew(a)))
            db.PioneerAnalyses.Add(new PioneerAnalysisEntity
            {
                ServiceYearId = yearId[a.Year], PublisherId = publisherId[a.PublisherIdentityHash],
                SpecialConsideration = a.SpecialConsideration, LimitedCircumstances = a.LimitedCircumstances,
                StatusOverride = a.StatusOverride, HelpConversationDate = a.HelpConversationDate,
                HelpConversationNotes = a.HelpConversationNotes, CreatedAtUtc = a.CreatedAtUtc, UpdatedAtUtc = a.UpdatedAtUtc,
            });
        // Keyed by year, meeting type and date, so a meeting already recorded for that date is not
        // added again.
        foreach (var m in data.MeetingAttendance.Where(m => yearId.ContainsKey(m.Year) && IsNew(m)))
            db.MeetingAttendance.Add(new MeetingAttendanceEntity
            {
                ServiceYearId = yearId[m.Year], MeetingType = m.MeetingType, MeetingDate = m.MeetingDate,
                OnSiteCount = m.OnSiteCount, OnlineCount = m.OnlineCount, IsCancelled = m.IsCancelled,
                CreatedAtUtc = m.CreatedAtUtc, UpdatedAtUtc = m.UpdatedAtUtc,
            });
        foreach (var o in data.MonthlyAttendanceOverrides.Where(o => yearId.ContainsKey(o.Year) && IsNew(o)))
            db.MonthlyAttendanceOverrides.Add(new MonthlyAttendanceOverrideEntity
            {
                ServiceYearId = yearId[o.Year], MeetingType = o.MeetingType, ServiceMonth = o.ServiceMonth,
                NumberOfMeetings = o.NumberOfMeetings, TotalAttendance = o.TotalAttendance,
                CreatedAtUtc = o.CreatedAtUtc, UpdatedAtUtc = o.UpdatedAtUtc,
            });
        // The outsider is found by (FullName, RemovalDate); the responsible elder is optional and
        // becomes null if unknown.
        foreach (var p in data.OutsiderContactPeriods.Where(p => outsiderId.ContainsKey((p.OutsiderFullName, p.OutsiderRemovalDate)) && IsNew(p)))
            db.OutsiderContactPeriods.Add(new OutsiderContactPeriodEntity
            {
                OutsiderId = outsiderId[(p.OutsiderFullName, p.OutsiderRemovalDate)], ServiceYear = p.ServiceYear,
                Period = p.Period, ResponsibleElderPublisherId = Publisher(p.ResponsibleElderIdentityHash),
                ContactSucceeded = p.ContactSucceeded, ContactDate = p.ContactDate, AdditionalInfo = p.AdditionalInfo,
                Deadline = p.Deadline, DeadlineIsManual = p.DeadlineIsManual, CreatedAtUtc = p.CreatedAtUtc, UpdatedAtUtc = p.UpdatedAtUtc,
            });
        // Each facility is added as one object graph with its assignments, monthly counts and
        // inmates, so a single save links them all.
        foreach (var f in data.PrisonFacilities.Where(IsNew))
        {
            // Assignments whose person resolves to neither a publisher nor an external publisher
            // are dropped, because each assignment row must name a person.
            var facility = new PrisonFacilityEntity
            {
                Name = f.Name, Street = Blank(f.Street), PostalCode = Blank(f.PostalCode), City = Blank(f.City),
                Phone = Blank(f.Phone), Email = Blank(f.Email), DirectorName = Blank(f.DirectorName),
                DirectorTitle = Blank(f.DirectorTitle), DirectorPhone = Blank(f.DirectorPhone), DirectorEmail = Blank(f.DirectorEmail),
                ContactName = Blank(f.ContactName), ContactTitle = Blank(f.ContactTitle), ContactPhone = Blank(f.ContactPhone),
                ContactEmail = Blank(f.ContactEmail), Notes = Blank(f.Notes), CreatedAtUtc = f.CreatedAtUtc, UpdatedAtUtc = f.UpdatedAtUtc,
                Assignments = f.Assignments.Select(a => new PrisonFacilityAssignmentEntity
                {
                    PublisherId = Publisher(a.PublisherIdentityHash), ExternalPublisherId = External(a.ExternalPublisher),
                    PermitValidUntil = a.PermitValidUntil, IsCoordinator = a.IsCoordinator,
                    CreatedAtUtc = a.CreatedAtUtc, UpdatedAtUtc = a.UpdatedAtUtc,
                }).Where(a => a.PublisherId is not null || a.ExternalPublisherId is not null).ToList(),
                MonthlyCounts = f.MonthlyCounts.Select(m => new PrisonFacilityMonthlyCountEntity
                {
                    ServiceYear = m.ServiceYear, MonthOrdinal = m.MonthOrdinal, Interested = m.Interested,
                    Publishers = m.Publishers, Baptized = m.Baptized, Note = m.Note,
                    CreatedAtUtc = m.CreatedAtUtc, UpdatedAtUtc = m.UpdatedAtUtc,
                }).ToList(),
            };
            // Set after the initializer because the conductor lookup reads facility.Assignments.
            // The link is an entity reference rather than an id, since the assignments have no ids
            // until the save. Example: an inmate naming conductor hash H, with Publisher(H) equal
            // to 7, is linked to the first assignment whose PublisherId is 7; no match leaves it
            // without a conductor.
            facility.Inmates = f.Inmates.Select(i => new PrisonInmateEntity
            {
                LastName = i.LastName, FirstName = Blank(i.FirstName), Gender = i.Gender, Ward = i.Ward,
                Status = i.Status, State = i.State, StateDate = i.StateDate, Notes = i.Notes,
                CreatedAtUtc = i.CreatedAtUtc, UpdatedAtUtc = i.UpdatedAtUtc,
                // The conductor is one of this facility's own assignments, found by the person it names.
                StudyConductor = facility.Assignments.FirstOrDefault(a =>
                    (i.ConductorPublisherIdentityHash is not null && a.PublisherId == Publisher(i.ConductorPublisherIdentityHash))
                    || (i.ConductorExternalPublisher is not null && a.ExternalPublisherId == External(i.ConductorExternalPublisher))),
            }).ToList();
            db.PrisonFacilities.Add(facility);
        }
        // Third save: facilities get the ids the document links need.
        await db.SaveChangesAsync(cancellationToken).ConfigureAwait(false);

        // Facilities are looked up by Name, the same field their natural key uses.
        var facilityId = await db.PrisonFacilities.ToDictionaryAsync(f => f.Name, f => f.Id, cancellationToken).ConfigureAwait(false);
        // Pairs each new entity with its backup row, so the generated Id can be matched to the
        // archive file entry after the commit.
        var restoredDocuments = new List<(DocumentEntity Entity, DocumentDto Dto)>();
        // Documents come last because they link to publishers, outsiders, facilities and tags.
        foreach (var d in data.Documents.Where(IsNew))
        {
            var document = new DocumentEntity
            {
                Sha256 = d.Sha256, Title = d.Title, OriginalFileName = d.OriginalFileName, Extension = d.Extension,
                Kind = d.Kind, HasOriginal = d.HasOriginal, FileSizeBytes = d.FileSizeBytes, PageCount = d.PageCount,
                DocumentDate = d.DocumentDate, Notes = d.Notes, Status = d.Status, ProcessingError = d.ProcessingError,
                OcrMeanConfidence = d.OcrMeanConfidence, ForceOcr = d.ForceOcr, ProcessedAtUtc = d.ProcessedAtUtc,
                CreatedAtUtc = d.CreatedAtUtc, UpdatedAtUtc = d.UpdatedAtUtc, IsDeleted = d.IsDeleted, DeletedAtUtc = d.DeletedAtUtc,
                Pages = d.Pages.Select(p => new DocumentPageEntity
                {
                    PageNumber = p.PageNumber, Label = p.Label, Text = p.Text, Source = p.Source, Confidence = p.Confidence,
                }).ToList(),
            };
            // Older backups name one linked publisher and one outsider in the single-link fields.
            foreach (var id in d.LinkedPublisherIdentityHashes.Append(d.LinkedPublisherIdentityHash).Select(Publisher).OfType<int>().Distinct())
                document.DocumentPublishers.Add(new DocumentPublisherEntity { Document = document, PublisherId = id });
            // As with publishers, the list links and the legacy single link are merged; Distinct
            // below keeps each composite join key unique even when both name the same outsider.
            var outsiders = d.LinkedOutsiders.Select(o => (o.FullName, o.RemovalDate));
            if (d.LinkedOutsiderFullName is not null)
                outsiders = outsiders.Append((d.LinkedOutsiderFullName, d.LinkedOutsiderRemovalDate));
            // Outsiders that did not resolve are silently left unlinked.
            foreach (var id in outsiders.Where(outsiderId.ContainsKey).Select(o => outsiderId[o]).Distinct())
                document.DocumentOutsiders.Add(new DocumentOutsiderEntity { Document = document, OutsiderId = id });
            foreach (var id in d.LinkedFacilities.Where(facilityId.ContainsKey).Select(n => facilityId[n]).Distinct())
                document.DocumentFacilities.Add(new DocumentFacilityEntity { Document = document, FacilityId = id });
            // Backup tag names are folded before the lookup, matching how FoldedName was stored.
            foreach (var id in d.Tags.Select(DiacriticFolding.Fold).Where(tagId.ContainsKey).Select(n => tagId[n]).Distinct())
                document.DocumentTags.Add(new DocumentTagEntity { Document = document, TagId = id });
            db.Documents.Add(document);
            restoredDocuments.Add((document, d));
        }
        await db.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
        // The database is final from here on; the file and index steps below are outside the
        // transaction and cannot undo it.
        await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
        progress?.Report(70);

        // Removes every stored file of each document deleted by the clear; this list stays empty
        // in Merge mode.
        foreach (var id in removedDocuments)
        {
            try
            {
                _files.DeleteAll(id);
            }
            catch (IOException)
            {
                // The rows are gone already; a file left behind is pruned as an orphan later.
            }
        }
        // The archive is opened again from the session's path and password to stream the original
        // files.
        await using (var archive = await BackupFileArchive.OpenAsync(session.BackupPath, session.Password, cancellationToken).ConfigureAwait(false))
        {
            // Only backup rows flagged as carrying a file entry are looked up in the archive.
            foreach (var (entity, dto) in restoredDocuments.Where(d => d.Dto.HasFileEntry))
            {
                // The entry name comes from the backup row's Sha256 and Extension. A missing entry
                // is skipped, and the file is stored under the new entity Id, not any id from the
                // backup.
                await using var entry = archive.OpenEntry(EfDatabaseBackupService.FileEntry(dto.Sha256, dto.Extension));
                if (entry is not null)
                    await _files.WriteOriginalAsync(entity.Id, entity.Extension, entry, cancellationToken).ConfigureAwait(false);
            }
        }

        // After a Replace every earlier document is gone, so the whole index is rebuilt; a Merge
        // indexes only the documents just added. The rebuild reports into a new Progress, so the
        // caller sees no movement between 70 and 100.
        if (mode == RestoreMode.Replace)
            await _searchIndex.RebuildAsync(new Progress<int>(), cancellationToken).ConfigureAwait(false);
        else
            foreach (var (entity, _) in restoredDocuments)
                await _indexer.IndexAsync(entity.Id, cancellationToken).ConfigureAwait(false);
        progress?.Report(100);
        // Returns the counts computed before the inserts, not a tally of rows actually written.
        return projection;
    }

    /// <summary>Per entry: rows in the backup, rows that would go in, and rows already there (or orphaned in the backup).</summary>
    private static RestoreProjection Project(BackupData data, RestoreMode mode, HashSet<string> existing)
    {
        // A copy keeps the caller's set unchanged, and repeats within the backup count as skipped.
        // Example: rows A, B, C, C, D with A and B already stored give 5 rows, 2 inserts and 3
        // skipped.
        var seen = new HashSet<string>(existing);
        return new RestoreProjection
        {
            Mode = mode,
            Entries = EfDatabaseBackupService.Entries(data).Select(e =>
            {
                // Entries are processed in order and share one seen set, but the kind prefix in
                // KeyOf keeps their keys apart.
                var insert = e.Rows.Cast<object>().Count(row => seen.Add(KeyOf(row)));
                return new RestoreEntryProjection(e.Entry, e.Rows.Count, insert, e.Rows.Count - insert);
            }).ToList(),
        };
    }

    /// <summary>The natural keys of every row the database holds, read through the backup's own row shape.</summary>
    private async Task<HashSet<string>> ExistingKeysAsync(CdmDbContext db, CancellationToken cancellationToken)
    {
        // Reads the entire current database through the backup service's reader, without files, so
        // the keys come from the same DTO shapes as the backup rows.
        var (current, _) = await EfDatabaseBackupService.ReadAsync(db, _files, includeFiles: false, cancellationToken).ConfigureAwait(false);
        return EfDatabaseBackupService.Entries(current).SelectMany(e => e.Rows.Cast<object>()).Select(KeyOf).ToHashSet();
    }

    /// <summary>The row's natural key, prefixed with its kind so keys of different entries never meet.</summary>
    private static string KeyOf(object row) => row switch
    {
        ServiceYearDto y => Key("year", y.Year),
        PublisherDto p => Key("publisher", p.IdentityHash),
        ServiceGroupDto g => Key("group", g.Year, g.Number),
        ServiceYearCardDto c => Key("card", c.PublisherIdentityHash, c.Year),
        InactiveCardDto c => Key("inactive-card", c.PublisherIdentityHash),
        InactiveGroupAssignmentDto a => Key("inactive-group", a.Year, a.PublisherIdentityHash),
        PioneerAnalysisDto a => Key("pioneer-analysis", a.Year, a.PublisherIdentityHash),
        MeetingAttendanceDto m => Key("attendance", m.Year, m.MeetingType, m.MeetingDate),
        MonthlyAttendanceOverrideDto o => Key("attendance-override", o.Year, o.MeetingType, o.ServiceMonth),
        CircuitOverseerDto => Key("circuit-overseer"),
        OutsiderDto o => Key("outsider", o.FullName, o.RemovalDate),
        OutsiderContactPeriodDto p => Key("outsider-period", p.OutsiderFullName, p.OutsiderRemovalDate, p.ServiceYear, p.Period),
        TagDto t => Key("tag", DiacriticFolding.Fold(t.Name)),
        DocumentDto d => Key("document", d.Sha256),
        ExternalPublisherDto p => Key("external", p.LastName, p.FirstName, p.HomeCongregation),
        PrisonFacilityDto f => Key("facility", f.Name),
        _ => throw new ArgumentOutOfRangeException(nameof(row)),
    };

    /// <summary>
    /// Parts are joined with the U+001F unit separator; for example, Key("group", 2024, 3) keeps
    /// year and number apart, so parts cannot run together.
    /// </summary>
    private static string Key(params object?[] parts) => string.Join('\u001f', parts);

    /// <summary>
    /// Maps null or empty to null, so optional text columns store null instead of empty strings.
    /// </summary>
    private static string? Blank(string? value) => string.IsNullOrEmpty(value) ? null : value;

    /// <summary>Empties every table a backup covers, children first; returns the ids of the documents removed.</summary>
    private static async Task<List<int>> ClearAsync(CdmDbContext db, CancellationToken ct)
    {
        // Ids are collected first, soft-deleted documents included, because the rows are about to
        // vanish and their files must be deleted after the commit.
        var documents = await db.Documents.IgnoreQueryFilters().Select(d => d.Id).ToListAsync(ct).ConfigureAwait(false);
        // ExecuteDeleteAsync sends each DELETE straight to the database inside the caller's
        // transaction, bypassing the change tracker. Child tables are emptied before their
        // parents, so no statement leaves a dangling foreign key.
        await db.DocumentTags.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.DocumentPublishers.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.DocumentOutsiders.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.DocumentFacilities.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.DocumentPages.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        // Documents go only after their pages and all four link tables.
        await db.Documents.IgnoreQueryFilters().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        // Inmates go before assignments because an inmate can point at an assignment as its study
        // conductor.
        await db.PrisonInmates.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.PrisonFacilityMonthlyCounts.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.PrisonFacilityAssignments.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.PrisonFacilities.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        // External publishers go after the facility assignments that reference them, and tags
        // after the document-tag links.
        await db.ExternalPublishers.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.Tags.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        // Contact periods are deleted before the outsiders they belong to.
        await db.OutsiderContactPeriods.IgnoreQueryFilters().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.Outsiders.IgnoreQueryFilters().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.CircuitOverseers.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.MonthlyAttendanceOverrides.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.MeetingAttendance.ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.PioneerAnalyses.IgnoreQueryFilters().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.InactiveGroupAssignments.IgnoreQueryFilters().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        // Monthly records go before their service-year cards, and inactive monthly records before
        // inactive cards.
        await db.MonthlyRecords.IgnoreQueryFilters().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.ServiceYearCards.IgnoreQueryFilters().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.InactiveMonthlyRecords.IgnoreQueryFilters().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.InactiveCards.IgnoreQueryFilters().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        // Groups go only after the cards and inactive assignments that reference them.
        await db.ServiceGroups.IgnoreQueryFilters().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        // Transfers and contact rows are deleted before the publishers they hang off; years go
        // last because cards, groups and attendance all reference them.
        await db.PublisherTransfers.IgnoreQueryFilters().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.Set<ContactPhoneEntity>().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.Set<ContactEmailEntity>().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.Set<EmergencyContactEntity>().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.Publishers.IgnoreQueryFilters().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        await db.ServiceYears.IgnoreQueryFilters().ExecuteDeleteAsync(ct).ConfigureAwait(false);
        return documents;
    }
}
