/*
 * Builds a backup bundle in three steps. ReadAsync loads every table through one short-lived
 * context and turns the rows into DTOs that refer to each other by natural keys. CreateBackupAsync
 * then writes those rows, the document originals and the manifest into a zip at a temporary path,
 * and the finished zip is optionally encrypted and moved over the destination. Entries fixes the
 * names and order of the data entries and also supplies the manifest's row counts. Progress
 * reaches 20 after reading, climbs toward 80 while document files are copied and reaches 100 when
 * done.
 */
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Text.Json;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Writes the database into one .cdmbak bundle: <c>manifest.json</c>, one NDJSON entry per table under
/// <c>data/</c> (rows tied together by natural keys such as the identity hash and the year, never by row
/// ids) and, by the options, each document's original under <c>files/documents/</c>. With a password the
/// finished bundle is sealed by <see cref="BackupEncryption"/>.
/// </summary>
public sealed class EfDatabaseBackupService : IDatabaseBackupService
{
    private readonly IDbContextFactory<CdmDbContext> _factory;
    private readonly IDocumentFileStore _files;

    /// <summary>
    /// The factory supplies a new context for each backup, so no context is shared between calls.
    /// </summary>
    public EfDatabaseBackupService(IDbContextFactory<CdmDbContext> factory, IDocumentFileStore files)
    {
        ArgumentNullException.ThrowIfNull(factory);
        ArgumentNullException.ThrowIfNull(files);
        _factory = factory;
        _files = files;
    }

    /// <summary>
    /// Returns the path and manifest along with the number and total size of the copied document
    /// files. Throws when the path is blank, options is null or the schema has pending migrations;
    /// cancellation is honoured while reading and between document files.
    /// </summary>
    public async Task<BackupResult> CreateBackupAsync(
        string destinationPath,
        string? password,
        IProgress<int>? progress,
        BackupOptions options,
        CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(destinationPath);
        ArgumentNullException.ThrowIfNull(options);

        BackupData data;
        List<(string Entry, string Path)> files;
        // The context is disposed before any archive writing begins, so the database is held only
        // while reading.
        await using (var db = await _factory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false))
        {
            // A database this build has not migrated can't be described by this build's row format.
            if ((await db.Database.GetPendingMigrationsAsync(cancellationToken).ConfigureAwait(false)).Any())
                throw new InvalidOperationException("The database schema is not current, so it can't be backed up.");
            (data, files) = await ReadAsync(db, _files, options.IncludeDocumentFiles, cancellationToken).ConfigureAwait(false);
        }
        progress?.Report(20);

        // A relative destination is resolved against the current directory before its folder is
        // created; a path with no directory part skips creation.
        var directory = Path.GetDirectoryName(Path.GetFullPath(destinationPath));
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);

        // Written beside the target and moved over it only when complete, so a failed run never leaves
        // an existing backup half-replaced.
        var temp = destinationPath + ".part";
        // An empty password counts as no password, so the bundle stays unencrypted.
        var encrypted = !string.IsNullOrEmpty(password);
        // Row counts are taken from Entries before anything is written and are keyed by entry
        // name; AppVersion is empty when the entry assembly or its version can't be read.
        var manifest = new BackupManifest
        {
            AppVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "",
            CreatedAtUtc = DateTime.UtcNow,
            RowCounts = Entries(data).ToDictionary(e => e.Entry, e => e.Rows.Count),
            Encryption = encrypted ? "aes-256-gcm" : "none",
        };
        // Total bytes of the copied originals, reported in the result.
        long fileBytes = 0;
        try
        {
            await using (var stream = File.Create(temp))
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                // Writes one JSON object per line; rows are serialized by their runtime type
                // because the list is untyped, and the UTF-8 encoding writes no byte order mark.
                foreach (var (entry, rows) in Entries(data))
                {
                    // The writer is disposed at the end of each iteration, which closes the entry
                    // before the next one is created, because an archive in create mode allows
                    // only one open entry at a time.
                    await using var writer = new StreamWriter(zip.CreateEntry(entry).Open(), new UTF8Encoding(false));
                    foreach (var row in rows)
                        await writer.WriteLineAsync(JsonSerializer.Serialize(row, row.GetType(), BackupJson.Rows)).ConfigureAwait(false);
                }

                // With no document files the loop doesn't run, so the progress division never sees
                // a zero count.
                for (var i = 0; i < files.Count; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Originals use the fastest compression level, while data entries use the
                    // archive's default.
                    await using (var target = zip.CreateEntry(files[i].Entry, CompressionLevel.Fastest).Open())
                    await using (var source = File.OpenRead(files[i].Path))
                        await source.CopyToAsync(target, cancellationToken).ConfigureAwait(false);
                    fileBytes += new FileInfo(files[i].Path).Length;
                    // Integer progress between 20 and 80: with 4 files, the second reports 20 + 60
                    // * 2 / 4 = 50, and the last reports 80.
                    progress?.Report(20 + 60 * (i + 1) / files.Count);
                }

                // The manifest entry is written last, after all data and file entries.
                await using (var manifestStream = zip.CreateEntry("manifest.json").Open())
                    await JsonSerializer.SerializeAsync(manifestStream, manifest, BackupJson.Manifest, cancellationToken).ConfigureAwait(false);
            }

            // The whole finished zip is read into memory, encrypted and written back over the
            // temporary file, so the destination only ever receives the final bytes.
            if (encrypted)
            {
                var plain = await File.ReadAllBytesAsync(temp, cancellationToken).ConfigureAwait(false);
                await File.WriteAllBytesAsync(temp, BackupEncryption.Encrypt(plain, password!), cancellationToken).ConfigureAwait(false);
            }

            // An existing backup at the destination is replaced only at this point.
            File.Move(temp, destinationPath, overwrite: true);
        }
        catch
        {
            // Any failure, cancellation included, removes the temporary file and rethrows the
            // original exception.
            File.Delete(temp);
            throw;
        }

        progress?.Report(100);
        // DocumentFileCount counts archive entries rather than documents, because documents
        // sharing a hash and extension share one file.
        return new BackupResult(destinationPath, manifest) { DocumentFileCount = files.Count, DocumentFileBytes = fileBytes };
    }

    /// <summary>The data entries of a bundle, in the order they are written and restored.</summary>
    internal static IEnumerable<(string Entry, System.Collections.IList Rows)> Entries(BackupData data) =>
    [
        ("data/service-years.ndjson", data.ServiceYears.ToList()),
        ("data/publishers.ndjson", data.Publishers.ToList()),
        ("data/service-groups.ndjson", data.ServiceGroups.ToList()),
        ("data/service-year-cards.ndjson", data.ServiceYearCards.ToList()),
        ("data/inactive-cards.ndjson", data.InactiveCards.ToList()),
        ("data/inactive-group-assignments.ndjson", data.InactiveGroupAssignments.ToList()),
        ("data/pioneer-analyses.ndjson", data.PioneerAnalyses.ToList()),
        ("data/meeting-attendance.ndjson", data.MeetingAttendance.ToList()),
        ("data/monthly-attendance-overrides.ndjson", data.MonthlyAttendanceOverrides.ToList()),
        ("data/circuit-overseer.ndjson", data.CircuitOverseer.ToList()),
        ("data/outsiders.ndjson", data.Outsiders.ToList()),
        ("data/outsider-contact-periods.ndjson", data.OutsiderContactPeriods.ToList()),
        ("data/tags.ndjson", data.Tags.ToList()),
        ("data/documents.ndjson", data.Documents.ToList()),
        ("data/external-publishers.ndjson", data.ExternalPublishers.ToList()),
        ("data/prison-facilities.ndjson", data.PrisonFacilities.ToList()),
    ];

    /// <summary>The archive entry a document's original is kept under.</summary>
    internal static string FileEntry(string sha256, string extension) =>
        $"files/documents/{sha256}.{extension.TrimStart('.').ToLowerInvariant()}";

    /// <summary>
    /// Loads the lookup tables first (year by row id, identity hash by publisher id, group number
    /// by group id, and outsiders and facilities by id) so that every later row can replace its
    /// foreign keys with those natural keys. The queries run one after another on the single
    /// context. A lookup through an indexer throws KeyNotFoundException when a referenced row is
    /// missing, while Hash yields null.
    /// </summary>
    internal static async Task<(BackupData Data, List<(string Entry, string Path)> Files)> ReadAsync(
        CdmDbContext db, IDocumentFileStore store, bool includeFiles, CancellationToken ct)
    {
        // Soft-deleted rows are part of the data too, so every query bypasses the filters.
        var years = await db.ServiceYears.IgnoreQueryFilters().AsNoTracking().ToListAsync(ct).ConfigureAwait(false);
        var yearOf = years.ToDictionary(y => y.Id, y => y.Year);
        // Publishers are ordered by id so their rows come out in a stable order; their phones,
        // emails, contacts and transfers are loaded with them and written inside each publisher
        // row.
        var publishers = await db.Publishers.IgnoreQueryFilters().AsNoTracking()
            .Include(p => p.Phones).Include(p => p.Emails).Include(p => p.EmergencyContacts).Include(p => p.Transfers)
            .OrderBy(p => p.Id).ToListAsync(ct).ConfigureAwait(false);
        var hashOf = publishers.ToDictionary(p => p.Id, p => p.IdentityHash);
        // Returns null for a null id and also for an id with no loaded publisher, so optional
        // links such as a group's overseer become null instead of throwing.
        string? Hash(int? id) => id is { } value ? hashOf.GetValueOrDefault(value) : null;
        var groups = await db.ServiceGroups.IgnoreQueryFilters().AsNoTracking().ToListAsync(ct).ConfigureAwait(false);
        var groupNumberOf = groups.ToDictionary(g => g.Id, g => g.Number);
        var outsiders = await db.Outsiders.IgnoreQueryFilters().AsNoTracking().ToListAsync(ct).ConfigureAwait(false);
        // The whole outsider is kept because outsiders are referred to by full name together with
        // removal date.
        var outsiderOf = outsiders.ToDictionary(o => o.Id);
        // Facilities are loaded with their assignments, those assignments' external publishers,
        // inmates and monthly counts; the same list also resolves document-to-facility links by
        // name.
        var facilities = await db.PrisonFacilities.IgnoreQueryFilters().AsNoTracking()
            .Include(f => f.Assignments).ThenInclude(a => a.ExternalPublisher)
            .Include(f => f.Inmates).Include(f => f.MonthlyCounts)
            .ToListAsync(ct).ConfigureAwait(false);
        // Filled as a side effect of the Documents projection below, so the list is complete only
        // after that projection has run.
        var files = new List<(string Entry, string Path)>();

        // Child lists such as phones, transfers, card months and pages are sorted by id, month or
        // page number, so the same database always gives the same rows. A card without a group
        // gets a null group number, and missing optional texts of external publishers and
        // facilities are written as empty strings.
        var data = new BackupData
        {
            ServiceYears = years.Select(y => new ServiceYearDto
            {
                Year = y.Year, Origin = y.Origin,
                MidweekMeetingDay = y.MidweekMeetingDay, MidweekMeetingTime = y.MidweekMeetingTime,
                WeekendMeetingDay = y.WeekendMeetingDay, WeekendMeetingTime = y.WeekendMeetingTime,
                JanuaryMidweekMeetingDay = y.JanuaryMidweekMeetingDay, JanuaryMidweekMeetingTime = y.JanuaryMidweekMeetingTime,
                JanuaryWeekendMeetingDay = y.JanuaryWeekendMeetingDay, JanuaryWeekendMeetingTime = y.JanuaryWeekendMeetingTime,
                CreatedAtUtc = y.CreatedAtUtc, IsDeleted = y.IsDeleted, DeletedAtUtc = y.DeletedAtUtc,
            }).ToList(),
            Publishers = publishers.Select(p => new PublisherDto
            {
                IdentityHash = p.IdentityHash, PersonName = p.PersonName, DisplayName = p.DisplayName,
                DateOfBirth = p.DateOfBirth, DateOfBaptism = p.DateOfBaptism, Gender = p.Gender, Address = p.Address,
                Phones = p.Phones.OrderBy(x => x.Id).Select(x => x.Value).ToList(),
                Emails = p.Emails.OrderBy(x => x.Id).Select(x => x.Value).ToList(),
                EmergencyContacts = p.EmergencyContacts.OrderBy(x => x.Id).Select(x => new EmergencyContactDto { Name = x.Name, Phone = x.Phone }).ToList(),
                Transfers = p.Transfers.OrderBy(x => x.Id).Select(t => new PublisherTransferDto
                {
                    TransferDate = t.TransferDate, LastServiceYear = t.LastServiceYear, LastServiceMonth = t.LastServiceMonth,
                    DestinationCongregation = t.DestinationCongregation, SecretaryContact = t.SecretaryContact, Notes = t.Notes,
                    DocumentsSentDate = t.DocumentsSentDate, WasInactive = t.WasInactive, ReturnDate = t.ReturnDate,
                    ReturnServiceYear = t.ReturnServiceYear, ReturnServiceMonth = t.ReturnServiceMonth,
                    CreatedAtUtc = t.CreatedAtUtc, UpdatedAtUtc = t.UpdatedAtUtc,
                }).ToList(),
                CreatedAtUtc = p.CreatedAtUtc, UpdatedAtUtc = p.UpdatedAtUtc, IsDeleted = p.IsDeleted, DeletedAtUtc = p.DeletedAtUtc,
            }).ToList(),
            ServiceGroups = groups.Select(g => new ServiceGroupDto
            {
                Year = yearOf[g.ServiceYearId], Number = g.Number,
                OverseerIdentityHash = Hash(g.OverseerPublisherId), AssistantIdentityHash = Hash(g.AssistantPublisherId),
                SourcePath = g.SourcePath, CreatedAtUtc = g.CreatedAtUtc, UpdatedAtUtc = g.UpdatedAtUtc,
            }).ToList(),
            ServiceYearCards = (await db.ServiceYearCards.IgnoreQueryFilters().AsNoTracking().Include(c => c.Months)
                .ToListAsync(ct).ConfigureAwait(false)).Select(c => new ServiceYearCardDto
            {
                PublisherIdentityHash = hashOf[c.PublisherId], Year = yearOf[c.ServiceYearId],
                GroupNumber = c.ServiceGroupId is { } groupId ? groupNumberOf[groupId] : null,
                Hope = c.Hope, Appointments = c.Appointments, TotalRemarks = c.TotalRemarks,
                PioneerServiceStartMonth = c.PioneerServiceStartMonth, PioneerServiceEndMonth = c.PioneerServiceEndMonth,
                ServiceStartMonth = c.ServiceStartMonth, ServiceEndMonth = c.ServiceEndMonth,
                ServiceResumeMonth = c.ServiceResumeMonth, RemovalMonth = c.RemovalMonth, FormVersion = c.FormVersion,
                CorrectedFromYear = c.CorrectedFromYear, SourcePdfPath = c.SourcePdfPath,
                Months = c.Months.OrderBy(m => m.ServiceMonth).Select(m => new MonthlyRecordDto
                {
                    ServiceMonth = m.ServiceMonth, Participation = m.Participation, BibleStudies = m.BibleStudies,
                    AuxiliaryPioneer = m.AuxiliaryPioneer, Hours = m.Hours, Remarks = m.Remarks,
                    IllnessDays = m.IllnessDays, VacationDays = m.VacationDays,
                    OtherActivityHours = m.OtherActivityHours, OtherActivityDescription = m.OtherActivityDescription,
                }).ToList(),
                IsDeleted = c.IsDeleted, DeletedAtUtc = c.DeletedAtUtc,
            }).ToList(),
            InactiveCards = (await db.InactiveCards.IgnoreQueryFilters().AsNoTracking().Include(c => c.Months)
                .ToListAsync(ct).ConfigureAwait(false)).Select(c => new InactiveCardDto
            {
                PublisherIdentityHash = hashOf[c.PublisherId], OriginalYear = c.OriginalYear, Hope = c.Hope,
                Appointments = c.Appointments, TotalRemarks = c.TotalRemarks, FormVersion = c.FormVersion,
                SourcePdfPath = c.SourcePdfPath,
                Months = c.Months.OrderBy(m => m.ServiceMonth).Select(m => new MonthlyRecordDto
                {
                    ServiceMonth = m.ServiceMonth, Participation = m.Participation, BibleStudies = m.BibleStudies,
                    AuxiliaryPioneer = m.AuxiliaryPioneer, Hours = m.Hours, Remarks = m.Remarks,
                    IllnessDays = m.IllnessDays, VacationDays = m.VacationDays,
                    OtherActivityHours = m.OtherActivityHours, OtherActivityDescription = m.OtherActivityDescription,
                }).ToList(),
                CreatedAtUtc = c.CreatedAtUtc, UpdatedAtUtc = c.UpdatedAtUtc, IsDeleted = c.IsDeleted, DeletedAtUtc = c.DeletedAtUtc,
            }).ToList(),
            InactiveGroupAssignments = (await db.InactiveGroupAssignments.IgnoreQueryFilters().AsNoTracking()
                .ToListAsync(ct).ConfigureAwait(false)).Select(a => new InactiveGroupAssignmentDto
            {
                Year = yearOf[a.ServiceYearId], PublisherIdentityHash = hashOf[a.PublisherId],
                GroupNumber = groupNumberOf[a.ServiceGroupId], CreatedAtUtc = a.CreatedAtUtc, UpdatedAtUtc = a.UpdatedAtUtc,
            }).ToList(),
            PioneerAnalyses = (await db.PioneerAnalyses.IgnoreQueryFilters().AsNoTracking()
                .ToListAsync(ct).ConfigureAwait(false)).Select(a => new PioneerAnalysisDto
            {
                Year = yearOf[a.ServiceYearId], PublisherIdentityHash = hashOf[a.PublisherId],
                SpecialConsideration = a.SpecialConsideration, LimitedCircumstances = a.LimitedCircumstances,
                StatusOverride = a.StatusOverride, HelpConversationDate = a.HelpConversationDate,
                HelpConversationNotes = a.HelpConversationNotes, CreatedAtUtc = a.CreatedAtUtc, UpdatedAtUtc = a.UpdatedAtUtc,
            }).ToList(),
            MeetingAttendance = (await db.MeetingAttendance.IgnoreQueryFilters().AsNoTracking()
                .ToListAsync(ct).ConfigureAwait(false)).Select(m => new MeetingAttendanceDto
            {
                Year = yearOf[m.ServiceYearId], MeetingType = m.MeetingType, MeetingDate = m.MeetingDate,
                OnSiteCount = m.OnSiteCount, OnlineCount = m.OnlineCount, IsCancelled = m.IsCancelled,
                CreatedAtUtc = m.CreatedAtUtc, UpdatedAtUtc = m.UpdatedAtUtc,
            }).ToList(),
            MonthlyAttendanceOverrides = (await db.MonthlyAttendanceOverrides.IgnoreQueryFilters().AsNoTracking()
                .ToListAsync(ct).ConfigureAwait(false)).Select(o => new MonthlyAttendanceOverrideDto
            {
                Year = yearOf[o.ServiceYearId], MeetingType = o.MeetingType, ServiceMonth = o.ServiceMonth,
                NumberOfMeetings = o.NumberOfMeetings, TotalAttendance = o.TotalAttendance,
                CreatedAtUtc = o.CreatedAtUtc, UpdatedAtUtc = o.UpdatedAtUtc,
            }).ToList(),
            CircuitOverseer = (await db.CircuitOverseers.AsNoTracking().ToListAsync(ct).ConfigureAwait(false))
                .Select(c => new CircuitOverseerDto
            {
                Name = c.Name, Phone = c.Phone, Email = c.Email, Address = c.Address,
                CreatedAtUtc = c.CreatedAtUtc, UpdatedAtUtc = c.UpdatedAtUtc,
            }).ToList(),
            Outsiders = outsiders.Select(o => new OutsiderDto
            {
                FullName = o.FullName, RemovalDate = o.RemovalDate, Notes = o.Notes, ContactInfo = o.ContactInfo,
                CreatedAtUtc = o.CreatedAtUtc, UpdatedAtUtc = o.UpdatedAtUtc, IsDeleted = o.IsDeleted, DeletedAtUtc = o.DeletedAtUtc,
            }).ToList(),
            OutsiderContactPeriods = (await db.OutsiderContactPeriods.IgnoreQueryFilters().AsNoTracking()
                .ToListAsync(ct).ConfigureAwait(false)).Select(p => new OutsiderContactPeriodDto
            {
                OutsiderFullName = outsiderOf[p.OutsiderId].FullName, OutsiderRemovalDate = outsiderOf[p.OutsiderId].RemovalDate,
                ServiceYear = p.ServiceYear, Period = p.Period, ResponsibleElderIdentityHash = Hash(p.ResponsibleElderPublisherId),
                ContactSucceeded = p.ContactSucceeded, ContactDate = p.ContactDate, AdditionalInfo = p.AdditionalInfo,
                Deadline = p.Deadline, DeadlineIsManual = p.DeadlineIsManual, CreatedAtUtc = p.CreatedAtUtc, UpdatedAtUtc = p.UpdatedAtUtc,
            }).ToList(),
            Tags = (await db.Tags.AsNoTracking().ToListAsync(ct).ConfigureAwait(false)).Select(t => new TagDto
            {
                Name = t.Name, Color = t.Color, CreatedAtUtc = t.CreatedAtUtc, UpdatedAtUtc = t.UpdatedAtUtc,
            }).ToList(),
            Documents = (await db.Documents.IgnoreQueryFilters().AsNoTracking().Include(d => d.Pages)
                .Include(d => d.DocumentTags).ThenInclude(t => t.Tag)
                .Include(d => d.DocumentPublishers).Include(d => d.DocumentOutsiders).Include(d => d.DocumentFacilities)
                .ToListAsync(ct).ConfigureAwait(false)).Select(d =>
            {
                // A file is included only when the option is on, the document has an original and
                // the store still holds it; HasFileEntry records the outcome in the row.
                var withFile = includeFiles && d.HasOriginal && store.OriginalExists(d.Id, d.Extension);
                // Entries are named by content hash, so documents with the same hash and extension
                // share one entry and the first document's stored path is used; for example, hash
                // ab12 with extension .PDF gives files/documents/ab12.pdf.
                if (withFile && files.All(f => f.Entry != FileEntry(d.Sha256, d.Extension)))
                    files.Add((FileEntry(d.Sha256, d.Extension), store.OriginalPath(d.Id, d.Extension)));
                // Links are stored as natural keys: publishers by identity hash, outsiders by name
                // and removal date, and facilities and tags by name.
                return new DocumentDto
                {
                    Sha256 = d.Sha256, Title = d.Title, OriginalFileName = d.OriginalFileName, Extension = d.Extension,
                    Kind = d.Kind, HasOriginal = d.HasOriginal, FileSizeBytes = d.FileSizeBytes, PageCount = d.PageCount,
                    DocumentDate = d.DocumentDate, Notes = d.Notes, Status = d.Status, ProcessingError = d.ProcessingError,
                    OcrMeanConfidence = d.OcrMeanConfidence, ForceOcr = d.ForceOcr, ProcessedAtUtc = d.ProcessedAtUtc,
                    LinkedPublisherIdentityHashes = d.DocumentPublishers.Select(x => hashOf[x.PublisherId]).ToList(),
                    LinkedOutsiders = d.DocumentOutsiders.Select(x => new OutsiderRefDto
                    {
                        FullName = outsiderOf[x.OutsiderId].FullName, RemovalDate = outsiderOf[x.OutsiderId].RemovalDate,
                    }).ToList(),
                    LinkedFacilities = d.DocumentFacilities.Select(x => facilities.First(f => f.Id == x.FacilityId).Name).ToList(),
                    Tags = d.DocumentTags.Select(x => x.Tag.Name).ToList(),
                    Pages = d.Pages.OrderBy(p => p.PageNumber).Select(p => new DocumentPageDto
                    {
                        PageNumber = p.PageNumber, Label = p.Label, Text = p.Text, Source = p.Source, Confidence = p.Confidence,
                    }).ToList(),
                    CreatedAtUtc = d.CreatedAtUtc, UpdatedAtUtc = d.UpdatedAtUtc, IsDeleted = d.IsDeleted,
                    DeletedAtUtc = d.DeletedAtUtc, HasFileEntry = withFile,
                };
            }).ToList(),
            ExternalPublishers = (await db.ExternalPublishers.AsNoTracking().ToListAsync(ct).ConfigureAwait(false))
                .Select(p => new ExternalPublisherDto
            {
                LastName = p.LastName, FirstName = p.FirstName, HomeCongregation = p.HomeCongregation ?? "",
                Phone = p.Phone ?? "", Email = p.Email ?? "", Notes = p.Notes ?? "",
                CreatedAtUtc = p.CreatedAtUtc, UpdatedAtUtc = p.UpdatedAtUtc,
            }).ToList(),
            PrisonFacilities = facilities.Select(f => new PrisonFacilityDto
            {
                Name = f.Name, Street = f.Street ?? "", PostalCode = f.PostalCode ?? "", City = f.City ?? "",
                Phone = f.Phone ?? "", Email = f.Email ?? "", DirectorName = f.DirectorName ?? "",
                DirectorTitle = f.DirectorTitle ?? "", DirectorPhone = f.DirectorPhone ?? "", DirectorEmail = f.DirectorEmail ?? "",
                ContactName = f.ContactName ?? "", ContactTitle = f.ContactTitle ?? "", ContactPhone = f.ContactPhone ?? "",
                ContactEmail = f.ContactEmail ?? "", Notes = f.Notes ?? "",
                Assignments = f.Assignments.OrderBy(a => a.Id).Select(a => new PrisonAssignmentDto
                {
                    PublisherIdentityHash = Hash(a.PublisherId)!, ExternalPublisher = ExternalRef(a.ExternalPublisher),
                    PermitValidUntil = a.PermitValidUntil, IsCoordinator = a.IsCoordinator,
                    CreatedAtUtc = a.CreatedAtUtc, UpdatedAtUtc = a.UpdatedAtUtc,
                }).ToList(),
                Inmates = f.Inmates.OrderBy(i => i.Id).Select(i =>
                {
                    // The conductor is searched for only among this facility's assignments; with
                    // no match, both conductor fields stay null, because Hash and ExternalRef both
                    // return null for null.
                    var conductor = f.Assignments.FirstOrDefault(a => a.Id == i.StudyConductorAssignmentId);
                    return new PrisonInmateDto
                    {
                        LastName = i.LastName, FirstName = i.FirstName ?? "", Gender = i.Gender, Ward = i.Ward,
                        Status = i.Status, State = i.State, StateDate = i.StateDate,
                        ConductorPublisherIdentityHash = Hash(conductor?.PublisherId),
                        ConductorExternalPublisher = ExternalRef(conductor?.ExternalPublisher),
                        Notes = i.Notes, CreatedAtUtc = i.CreatedAtUtc, UpdatedAtUtc = i.UpdatedAtUtc,
                    };
                }).ToList(),
                MonthlyCounts = f.MonthlyCounts.OrderBy(m => m.Id).Select(m => new PrisonMonthlyCountDto
                {
                    ServiceYear = m.ServiceYear, MonthOrdinal = m.MonthOrdinal, Interested = m.Interested,
                    Publishers = m.Publishers, Baptized = m.Baptized, Note = m.Note,
                    CreatedAtUtc = m.CreatedAtUtc, UpdatedAtUtc = m.UpdatedAtUtc,
                }).ToList(),
                CreatedAtUtc = f.CreatedAtUtc, UpdatedAtUtc = f.UpdatedAtUtc,
            }).ToList(),
        };
        return (data, files);
    }

    /// <summary>
    /// Returns null for null, and a missing home congregation becomes an empty string.
    /// </summary>
    private static ExternalPublisherRefDto? ExternalRef(Features.PrisonMinistry.Infrastructure.Persistence.ExternalPublisherEntity? p) =>
        p is null ? null : new() { LastName = p.LastName, FirstName = p.FirstName, HomeCongregation = p.HomeCongregation ?? "" };
}
