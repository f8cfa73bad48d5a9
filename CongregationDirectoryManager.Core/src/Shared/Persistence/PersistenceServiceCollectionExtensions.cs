/*
 * Registers the database context factory, stores, importers, exporters, document search and backup
 * services into dependency injection, all as singletons, and offers static helpers that work on a
 * context factory without a container. AddCdmPersistence registers the context factory first; the
 * backup and restore services take it explicitly, and some other registrations build their objects
 * by resolving other services. Several concrete classes are registered once and then exposed
 * through one or more interfaces by forwarding lambdas, so each of those names resolves to one
 * shared instance. CreateStandaloneFactory, EnsureMigrated and HasAnyPublishers let startup code
 * prepare and inspect the database before any container exists.
 */
using CongregationDirectoryManager.Core.Features.CircuitOverseer.Domain;
using CongregationDirectoryManager.Core.Features.CircuitOverseer.Infrastructure;
using CongregationDirectoryManager.Core.Features.Documents;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Search;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Infrastructure;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain.Contacts;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace CongregationDirectoryManager.Core.Shared.Persistence;

/// <summary>
/// Registers the persistence layer (EF Core `CdmDbContext` factory, the
/// settings store, the kartoteka/S-21 importers, the contact-info store and
/// the remaining feature services) into an <see cref="IServiceCollection"/>.
/// </summary>
public static class PersistenceServiceCollectionExtensions
{
    public static IServiceCollection AddCdmPersistence(this IServiceCollection services)
    {
        // A null collection throws ArgumentNullException here, before any registration is added.
        ArgumentNullException.ThrowIfNull(services);

        // The factory, not a context, is the singleton, so the singleton services given it can
        // create short-lived contexts per operation instead of sharing one context, which EF Core
        // does not allow across threads.
        services.AddSingleton<IDbContextFactory<CdmDbContext>, CdmDbContextFactory>();

        services.AddSingleton<IContactInfoStore, EfContactInfoStore>();
        services.AddSingleton<ISettingsStore, EfSettingsStore>();
        services.AddSingleton<KartotekaImportService>();
        // Forwarding to the already registered concrete type makes both names resolve to the same
        // instance; registering the interface with its own implementation type would build a
        // second, separate instance.
        services.AddSingleton<IKartotekaImportService>(sp => sp.GetRequiredService<KartotekaImportService>());
        services.AddSingleton<IPublisherS21ImportService, PublisherS21ImportService>();

        services.AddSingleton<IServiceYearService, EfServiceYearService>();
        services.AddSingleton<IActiveServiceYearProvider, EfActiveServiceYearProvider>();

        services.AddSingleton<IMeetingScheduleService, EfMeetingScheduleService>();
        services.AddSingleton<ICircuitOverseerService, EfCircuitOverseerService>();
        services.AddSingleton<IOutsiderService, EfOutsiderService>();
        services.AddSingleton<OutsiderPdfReader>();
        services.AddSingleton<IOutsiderExportService, OutsiderExportService>();
        services.AddSingleton<IOutsiderImportService, OutsiderImportService>();
        services.AddSingleton<IPrisonFacilityService, EfPrisonFacilityService>();

        // Documents feature: metadata + file blobs + Lucene search.
        services.AddSingleton<IDocumentFileStore>(_ => new LocalDocumentFileStore(ConfigPaths.DocumentsDirectory));
        services.AddSingleton<IDocumentService, EfDocumentService>();
        services.AddSingleton<ITagService, EfTagService>();
        // Whatever this extension adds goes into the same collection, so its registrations also
        // become part of the provider built from it.
        services.AddCdmDocumentProcessing();
        // The lambda runs only on first resolution, so ConfigPaths.SearchIndexDirectory is read
        // then, and the index is built from whatever IDocumentService the container holds.
        services.AddSingleton<LuceneDocumentSearchIndex>(sp => new LuceneDocumentSearchIndex(sp.GetRequiredService<IDocumentService>(), ConfigPaths.SearchIndexDirectory));
        // This line and the next expose the single index through both the indexing and the search
        // interface, so documents added through one are visible to queries through the other.
        services.AddSingleton<IDocumentIndexer>(sp => sp.GetRequiredService<LuceneDocumentSearchIndex>());
        services.AddSingleton<IDocumentSearchIndex>(sp => sp.GetRequiredService<LuceneDocumentSearchIndex>());
        services.AddSingleton<IDocumentSearchService, LuceneDocumentSearchService>();

        services.AddSingleton<IMeetingAttendanceService, EfMeetingAttendanceService>();
        services.AddSingleton<IMeetingAttendanceS88ExportService, MeetingAttendanceS88ExportService>();
        services.AddSingleton<IPublisherEditService, EfPublisherEditService>();
        services.AddSingleton<IPublisherTransferService, EfPublisherTransferService>();
        services.AddSingleton<IPublisherRemovalService, EfPublisherRemovalService>();
        services.AddSingleton<ExcelContactSheetReader>();
        services.AddSingleton<ContactPdfSheetReader>();
        services.AddSingleton<IContactSheetReader, ContactSheetReader>();
        services.AddSingleton<ContactImportService>();
        services.AddSingleton<IContactImportService>(sp => sp.GetRequiredService<ContactImportService>());
        services.AddSingleton<ExcelMonthlyReportReader>();
        services.AddSingleton<PdfMonthlyReportReader>();
        services.AddSingleton<IMonthlyReportSheetReader, MonthlyReportSheetReader>();
        services.AddSingleton<MonthlyReportImportService>();
        services.AddSingleton<IMonthlyReportImportService>(sp => sp.GetRequiredService<MonthlyReportImportService>());
        // A factory lambda passes the backup service exactly the context factory and the document
        // file store, so a backup can cover both database rows and stored files.
        services.AddSingleton<IDatabaseBackupService>(sp => new EfDatabaseBackupService(sp.GetRequiredService<IDbContextFactory<CdmDbContext>>(), sp.GetRequiredService<IDocumentFileStore>()));
        // Recovery is given only the database file path and no context factory, so it works on the
        // file itself.
        services.AddSingleton<IDatabaseRecoveryService>(_ => new SqliteDatabaseRecoveryService(ConfigPaths.DatabasePath));
        // Restore receives the same file store and the same shared index instance under both of
        // its interfaces, so the index can be brought in line with the restored data and files.
        services.AddSingleton<IDatabaseRestoreService>(sp => new EfDatabaseRestoreService(
            sp.GetRequiredService<IDbContextFactory<CdmDbContext>>(),
            ConfigPaths.DatabasePath,
            sp.GetRequiredService<IDatabaseRecoveryService>(),
            sp.GetRequiredService<IDocumentFileStore>(), sp.GetRequiredService<IDocumentSearchIndex>(),
            sp.GetRequiredService<IDocumentIndexer>()));

        // The same collection is returned so further registrations can be chained.
        return services;
    }

    /// <summary>
    /// Creates a context factory that does not require DI. Pair with
    /// <see cref="EnsureMigrated"/> before first use.
    /// </summary>
    public static IDbContextFactory<CdmDbContext> CreateStandaloneFactory()
        => new CdmDbContextFactory();

    /// <summary>
    /// Brings the SQLite database up to the latest migration. No-op if the
    /// schema is already current.
    /// </summary>
    public static void EnsureMigrated(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        // The context is disposed when the method returns, closing its connection before the
        // caller goes on.
        using var db = factory.CreateDbContext();
        // GetPendingMigrations compares the migrations compiled into the assembly with those
        // recorded in the database's history table; Migrate also creates the database file if it
        // does not exist.
        if (db.Database.GetPendingMigrations().Any())
            db.Database.Migrate();
    }

    /// <summary>
    /// Returns whether the database holds any publisher row at all.
    /// </summary>
    public static bool HasAnyPublishers(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        using var db = factory.CreateDbContext();
        // Any is translated to an existence query, so no rows are loaded; an empty Publishers
        // table gives false.
        return db.Publishers.Any();
    }
}
