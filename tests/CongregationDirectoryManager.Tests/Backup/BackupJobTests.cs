/*
 * Runs whole backup and restore jobs against database files, document stores and search indexes
 * kept in temporary folders. BackupSite wires one such site in a folder of its own and seeds it
 * with a linked set of rows. Its DataAsync turns a site's rows into one JSON text, so a source and
 * a restored target compare with a single equality. The tests cover a round trip into an empty
 * database, a password-protected backup, and the upgrade of a hand-made old-format archive.
 */
using System.IO.Compression;
using System.Text.Json;
using CongregationDirectoryManager.Core.Features.CircuitOverseer.Domain;
using CongregationDirectoryManager.Core.Features.CircuitOverseer.Infrastructure;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Search;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace CongregationDirectoryManager.Tests.Backup;

/// <summary>A database with its document store and search index in a temporary folder, joined as the program joins them.</summary>
public sealed class BackupSite : IDisposable
{
    /// <summary>
    /// Static, so all sites in a run share one temporary root, and each site takes its own
    /// GUID-named subfolder under it.
    /// </summary>
    private static readonly string Root = Directory.CreateTempSubdirectory("cdm-backup-").FullName;

    public BackupSite()
    {
        Dir = Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;
        DatabasePath = Path.Combine(Dir, "cdm.db");
        // Pooling=False leaves no pooled connection holding the database file, so Dispose can
        // delete the folder.
        Factory = new CdmDbContextFactory($"Data Source={DatabasePath};Pooling=False");
        Factory.EnsureMigrated();
        Files = new LocalDocumentFileStore(Path.Combine(Dir, "documents"));
        Index = new LuceneDocumentSearchIndex(new EfDocumentService(Factory, Files), Path.Combine(Dir, "index"));
        Backup = new EfDatabaseBackupService(Factory, Files);
        // The restore service gets the database path, a recovery service on the same file and the
        // document store, and the search index fills two of its parameters.
        Restore = new EfDatabaseRestoreService(Factory, DatabasePath, new SqliteDatabaseRecoveryService(DatabasePath), Files, Index, Index);
    }

    public string Dir { get; }
    public string DatabasePath { get; }
    public CdmDbContextFactory Factory { get; }
    public LocalDocumentFileStore Files { get; }
    public LuceneDocumentSearchIndex Index { get; }
    public IDatabaseBackupService Backup { get; }
    public IDatabaseRestoreService Restore { get; }

    public string At(string name) => Path.Combine(Dir, name);

    /// <summary>A publisher with a phone, a card with one month in a group, an outsider, and a tagged document linked to both.</summary>
    public async Task SeedAsync()
    {
        await using var db = Factory.CreateDbContext();
        var year = new ServiceYearEntity { Year = 2024, CreatedAtUtc = new DateTime(2024, 9, 1) };
        var publisher = new PublisherEntity
        {
            IdentityHash = "h1", DisplayName = "Kowalski Jan", Address = "Długa 1",
            Phones = [new ContactPhoneEntity { Value = "600 100 200" }],
        };
        // The group's overseer is the same publisher who holds the card, so one publisher is
        // referenced from both the card and the group.
        var group = new ServiceGroupEntity { ServiceYear = year, Number = 1, Overseer = publisher, SourcePath = "Grupa 1" };
        db.Add(new ServiceYearCardEntity
        {
            Publisher = publisher, ServiceYear = year, ServiceGroup = group,
            Months = [new MonthlyRecordEntity { ServiceMonth = 1, Participation = ServiceParticipation.Participated, Hours = 12, IllnessDays = 3 }],
        });
        var outsider = new OutsiderEntity { FullName = "Nowak Anna", RemovalDate = new DateOnly(2020, 5, 1) };
        var document = new DocumentEntity
        {
            Title = "List", Kind = DocumentKind.PlainText, OriginalFileName = "list.txt", Extension = "txt", HasOriginal = true,
            Sha256 = "abc", PageCount = 1, Pages = [new DocumentPageEntity { PageNumber = 1, Text = "treść listu" }],
        };
        // The tag, publisher and outsider links all hang on the document, so adding the document
        // and the card saves the whole graph.
        document.DocumentTags.Add(new DocumentTagEntity { Document = document, Tag = new TagEntity { Name = "Ważne", FoldedName = "wazne" } });
        document.DocumentPublishers.Add(new DocumentPublisherEntity { Document = document, Publisher = publisher });
        document.DocumentOutsiders.Add(new DocumentOutsiderEntity { Document = document, Outsider = outsider });
        db.Add(document);
        await db.SaveChangesAsync();
        // Written after the save, so document.Id holds the saved row's key; the round-trip test
        // reads this text back from the target.
        await Files.WriteOriginalAsync(document.Id, "txt", new MemoryStream("treść listu"u8.ToArray()), default);
    }

    /// <summary>All the data, in the backup's own row shape, as one text to compare.</summary>
    public async Task<string> DataAsync()
    {
        // A fresh name on each call, so DataAsync can run more than once on a site without two
        // backups sharing a file.
        var path = At($"compare-{Guid.NewGuid():N}.cdmbak");
        // Document files are left out, because only rows are compared here and files are checked
        // separately.
        await Backup.CreateBackupAsync(path, password: null, new BackupOptions(IncludeDocumentFiles: false));
        // Serialising with BackupJson.Rows gives both sites the same text for the same rows.
        return JsonSerializer.Serialize((await BackupReader.ReadAsync(path)).Data, BackupJson.Rows);
    }

    public void Dispose()
    {
        // The index lives inside the site folder, so it is disposed before the folder is deleted.
        Index.Dispose();
        Directory.Delete(Dir, recursive: true);
    }
}

public class BackupJobTests
{
    [Fact]
    public async Task A_backup_restored_into_a_fresh_database_gives_the_same_data_and_files()
    {
        using var source = new BackupSite();
        using var target = new BackupSite();
        await source.SeedAsync();
        var overseer = new CircuitOverseerContact("Zieliński Piotr", "600 300 400", null, null);
        // A circuit overseer is added beyond SeedAsync, so its round trip is checked too.
        await new EfCircuitOverseerService(source.Factory).SetAsync(overseer);
        var path = source.At("kopia.cdmbak");

        var written = await source.Backup.CreateBackupAsync(path, password: null, new BackupOptions());
        var session = await target.Restore.OpenAsync(path, null);
        // Projected as a merge into the empty target, every backed-up row is new, so the preview's
        // TotalToInsert must equal the backup's TotalRows.
        var preview = await target.Restore.ProjectAsync(session, RestoreMode.Merge);
        // The same session is restored here as a replace and merged again further down.
        await target.Restore.RestoreAsync(session, RestoreMode.Replace, null);

        Assert.Equal(1, written.DocumentFileCount);
        Assert.Equal(written.TotalRows, preview.TotalToInsert);
        Assert.Equal(await source.DataAsync(), await target.DataAsync());
        Assert.Equal(overseer, new EfCircuitOverseerService(target.Factory).Get());
        await using var db = target.Factory.CreateDbContext();
        Assert.Equal("treść listu", await File.ReadAllTextAsync(target.Files.OriginalPath(db.Documents.Single().Id, "txt")));
        // Merged once more, everything is already there.
        Assert.Equal(0, (await target.Restore.RestoreAsync(session, RestoreMode.Merge, null)).TotalToInsert);
        // A count of one shows the repeat merge matched the existing publisher instead of adding a
        // second one.
        Assert.Equal(1, await db.Publishers.CountAsync());
    }

    [Fact]
    public async Task A_password_protected_backup_opens_only_with_its_password()
    {
        using var site = new BackupSite();
        await site.SeedAsync();
        var path = site.At("tajna.cdmbak");

        await site.Backup.CreateBackupAsync(path, "hasło", new BackupOptions());

        // Without a password the archive asks for one, while a wrong password fails as an invalid
        // backup.
        await Assert.ThrowsAsync<BackupPasswordRequiredException>(() => site.Restore.OpenAsync(path, null));
        await Assert.ThrowsAsync<InvalidBackupException>(() => site.Restore.OpenAsync(path, "inne"));
        var session = await site.Restore.OpenAsync(path, "hasło");
        Assert.Equal("aes-256-gcm", session.Manifest.Encryption);
        // With the right password the rows are readable, and the one seeded document is counted
        // for insertion.
        Assert.Equal(1, (await site.Restore.RestoreAsync(session, RestoreMode.Replace, null)).Entries.Single(e => e.Entry == "data/documents.ndjson").ToInsert);
    }

    [Fact]
    public async Task An_old_format_backup_is_upgraded_on_restore()
    {
        using var site = new BackupSite();
        var path = site.At("stara.cdmbak");
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            void Entry(string name, string text)
            {
                // Each entry's writer is disposed before the next entry is created, since a zip in
                // Create mode allows only one open entry stream at a time.
                using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                writer.Write(text);
            }

            // Schema version 1 marks the old format: rows carry only a few fields, and cards link
            // to publishers by identity hash and year.
            Entry("manifest.json", """{"Format":"cdm-backup","BackupSchemaVersion":1}""");
            Entry("data/service-years.ndjson", """{"Year":2023}""");
            Entry("data/publishers.ndjson", """{"IdentityHash":"h1","DisplayName":"Kowalski Jan"}""");
            // Months hold the old Illness and Vacation flags instead of day counts.
            Entry("data/service-year-cards.ndjson",
                """{"PublisherIdentityHash":"h1","Year":2023,"Months":[{"ServiceMonth":2,"Illness":true,"Vacation":false}]}""");
        }

        await site.Restore.RestoreAsync(await site.Restore.OpenAsync(path, null), RestoreMode.Merge, null);

        await using var db = site.Factory.CreateDbContext();
        var month = await db.MonthlyRecords.SingleAsync();
        // The upgrade turns Illness true into one illness day and Vacation false into no vacation
        // days at all (null, not zero).
        Assert.Equal((2, 1, (int?)null), (month.ServiceMonth, month.IllnessDays, month.VacationDays));
    }
}
