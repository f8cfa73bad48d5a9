/*
 * Fills a host-owned service collection with every desktop registration and hands it back; nothing
 * is constructed here. The data folder becomes a single RootDirectory instance, and repositories,
 * export and report services, EF Core persistence, scanning, navigators, view models,
 * import/export wizards, views, the shell view model and the main window follow as registrations.
 * Microsoft.Extensions.DependencyInjection builds singletons only when first requested, so order
 * within the method does not decide construction order, and a later registration for the same
 * service type wins when one instance is requested. Wizards that must notify the shell after a
 * commit get a Lazy<ShellViewModel>, so no resolution cycle forms.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupList;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.GroupList;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Scanning;
using CongregationDirectoryManager.Desktop.Features.Documents.Scanning;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;
using CongregationDirectoryManager.Desktop.Features.MeetingAttendance.ViewModels;
using CongregationDirectoryManager.Core.Features.MinistryReporting.Application;
using CongregationDirectoryManager.Desktop.Features.MinistryReporting.ViewModels;
using CongregationDirectoryManager.Core.Features.Outsiders.Application;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;
using CongregationDirectoryManager.Core.Features.Reports.Inactive.Application;
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;
using CongregationDirectoryManager.Desktop.Features.Reports.Pioneers.Views;
using CongregationDirectoryManager.Core.Features.Reports.Pioneers.Application;
using CongregationDirectoryManager.Desktop.Features.Reports.Pioneers.ViewModels;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup;
using CongregationDirectoryManager.Core.Shared.Persistence;
using CongregationDirectoryManager.Desktop.Features.Documents.Views;
using CongregationDirectoryManager.Desktop.Features.MeetingAttendance.Views;
using CongregationDirectoryManager.Desktop.Features.MinistryReporting.Views;
using CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;
using CongregationDirectoryManager.Desktop.Features.Reports.Groups.Views;
using CongregationDirectoryManager.Desktop.Features.Reports.Inactive.Views;
using CongregationDirectoryManager.Desktop.Features.Reports.CongregationAnalysis.Views;
using CongregationDirectoryManager.Core.Features.Reports.CongregationAnalysis.Application;
using CongregationDirectoryManager.Desktop.Features.Reports.PioneerAnalysis.Views;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using CongregationDirectoryManager.Desktop.Shell.Views;
using CongregationDirectoryManager.Core.Features.Reports.Groups.Application;
using Microsoft.Extensions.DependencyInjection;

namespace CongregationDirectoryManager.Desktop.Composition;

/// <summary>
/// Holds the one extension method the host calls on its collection before building the provider.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers every desktop CDM component in the dependency-injection container.
    /// <para>
    /// The host owns the
    /// <see cref="IServiceCollection"/> and the <see cref="IServiceProvider"/>;
    /// this method only adds registrations.
    /// </para>
    /// <para>
    /// Pre-conditions:
    /// <list type="bullet">
    /// <item><description><paramref name="services"/> must be a host-owned collection (not yet built).</description></item>
    /// <item><description><paramref name="rootDirectory"/> must be the resolved CDM data folder; <see cref="AddCdmDesktopServices"/> only checks that it is non-empty.</description></item>
    /// <item><description>Callers are responsible for any Avalonia platform setup
    /// (e.g. <c>SetupWithClassicDesktopLifetime</c>); Avalonia UI types
    /// (<see cref="Avalonia.Controls.Window"/>, <see cref="Avalonia.Controls.UserControl"/>)
    /// are registered here and need a host-supplied UI thread.</description></item>
    /// </list>
    /// </para>
    /// </summary>
    /// <param name="services">The host's service collection.</param>
    /// <param name="rootDirectory">Resolved CDM root. Must be non-empty.</param>
    /// <returns>The same <paramref name="services"/> for chaining.</returns>
    public static IServiceCollection AddCdmDesktopServices(
        this IServiceCollection services,
        string rootDirectory)
    {
        ArgumentNullException.ThrowIfNull(services);
        // Throws ArgumentNullException for null and ArgumentException for an empty string; a
        // whitespace-only path passes and is stored unchanged.
        ArgumentException.ThrowIfNullOrEmpty(rootDirectory);

        // Roots / paths.
        services.AddSingleton(new RootDirectory(rootDirectory));

        // Database (per-feature repositories + infra).
        services.AddSingleton<IPublisherRepository, DbPublisherRepository>();
        // Each service below is one instance per built provider, shared by every consumer, so any
        // state it keeps lasts as long as the provider.
        services.AddSingleton<IGroupManagementService, DbGroupManagementService>();
        services.AddSingleton<IKartotekaExportService, KartotekaExportService>();
        services.AddSingleton<IContactExportService, ContactExportService>();
        services.AddSingleton<ICoVisitProjectionService, CoVisitProjectionService>();
        services.AddSingleton<ICircuitOverseerVisitExportService, CircuitOverseerVisitExportService>();
        services.AddSingleton<IGroupListExportService, GroupListExportService>();
        // Registered by its concrete type, so consumers must ask for GroupListExportFlow itself,
        // not an interface.
        services.AddSingleton<GroupListExportFlow>();
        services.AddSingleton<IMonthlyReportExportService, MonthlyReportExportService>();
        services.AddSingleton<IMinistryReportService, MinistryReportService>();
        services.AddSingleton<IPioneerListService, PioneerListService>();
        services.AddSingleton<IInactivePublisherListService, InactivePublisherListService>();
        // The database-backed pioneer analysis is the only IPioneerAnalysisService here; a later
        // registration of the same interface would replace it for single-instance requests.
        services.AddSingleton<IPioneerAnalysisService, DbPioneerAnalysisService>();
        // EF Core persistence.
        services.AddCdmPersistence();

        // Documents (scanning).
        if (OperatingSystem.IsWindows())
        {
            // Only Windows gets a scanner; elsewhere IScannerService is absent, so
            // GetRequiredService for it or for a type needing it in its constructor throws, while
            // GetService returns null.
            services.AddSingleton<IScannerService, WiaScannerService>();
        }
        services.AddSingleton<ScannedPagesPdfAssembler>();
        // Transient, so each resolution creates a new scan session view model with fresh state.
        services.AddTransient<ScanSessionViewModel>();
        // The factory is a singleton, but each call resolves the transient type again, so two
        // calls give two distinct sessions.
        services.AddSingleton<Func<ScanSessionViewModel>>(
            sp => () => sp.GetRequiredService<ScanSessionViewModel>());

        // Cross-cutting desktop adapters.
        services.AddSingleton<IApplicationLifetime, AvaloniaApplicationLifetime>();
        // Registered once by its concrete type so the IStatusReporter forward below can return
        // this same object.
        services.AddSingleton<ShellStatusReporter>();
        // Forwarding through the provider makes IStatusReporter and ShellStatusReporter one
        // instance; registering the interface with the class directly would build a second,
        // separate reporter.
        services.AddSingleton<IStatusReporter>(
            sp => sp.GetRequiredService<ShellStatusReporter>());

        // Cross-feature navigation.
        services.AddSingleton<IKartotekaNavigator, Shell.Navigation.KartotekaNavigator>();
        services.AddSingleton<IGroupManagementNavigator, Shell.Navigation.GroupManagementNavigator>();
        // The navigator interface is written with its full namespace; the mapping is one pioneer
        // analysis navigator per provider.
        services.AddSingleton<Core.Features.PublisherRecords.Application.IPioneerAnalysisNavigator, Shell.Navigation.PioneerAnalysisNavigator>();
        services.AddSingleton<IDocumentsNavigator, Shell.Navigation.DocumentsNavigator>();
        // Lazy<ShellViewModel> lets components that the shell depends on
        // call back into the shell without a resolution cycle.
        services.AddSingleton<System.Lazy<ShellViewModel>>(
            sp => new System.Lazy<ShellViewModel>(
                () => sp.GetRequiredService<ShellViewModel>()));
        // Singleton view models keep their state between navigations because the same instance is
        // returned on every request.
        services.AddSingleton<PublisherListViewModel>();
        services.AddSingleton<PersonalDataViewModel>();
        services.AddSingleton<DocumentDetailServices>();
        services.AddSingleton<PublisherDocumentsViewModel>();
        services.AddSingleton<KartotekaViewModel>();
        services.AddSingleton<GroupManagementViewModel>();
        services.AddSingleton<ServiceGroupsReportViewModel>();
        services.AddSingleton<PioneerAnalysisViewModel>();
        services.AddSingleton<CongregationAnalysisReportViewModel>();
        services.AddSingleton<YearSelectorViewModel>();
        services.AddSingleton<MinistryReportViewModel>();
        services.AddSingleton<PioneerListViewModel>();
        services.AddSingleton<InactivePublisherListViewModel>();
        services.AddSingleton<MeetingAttendanceViewModel>();
        services.AddSingleton<OutsidersViewModel>();
        services.AddSingleton<DocumentsViewModel>();
        services.AddSingleton<DocumentsSettingsViewModel>();
        // Because the target is a singleton, every call of this factory returns the same instance;
        // the factory only postpones its construction to the first call.
        services.AddSingleton<System.Func<GroupManagementViewModel>>(sp
            => () => sp.GetRequiredService<GroupManagementViewModel>());
        services.AddSingleton<System.Func<PioneerAnalysisViewModel>>(sp
            => () => sp.GetRequiredService<PioneerAnalysisViewModel>());
        services.AddSingleton<System.Func<CongregationAnalysisReportViewModel>>(sp
            => () => sp.GetRequiredService<CongregationAnalysisReportViewModel>());
        // The browser view model is registered further down; this works because the provider is
        // consulted only when the factory is invoked.
        services.AddSingleton<System.Func<MeetingAttendanceBrowserViewModel>>(sp
            => () => sp.GetRequiredService<MeetingAttendanceBrowserViewModel>());
        services.AddSingleton<System.Func<OutsidersViewModel>>(sp
            => () => sp.GetRequiredService<OutsidersViewModel>());
        services.AddSingleton<System.Func<DocumentsViewModel>>(sp
            => () => sp.GetRequiredService<DocumentsViewModel>());
        services.AddSingleton<PrisonFacilitiesViewModel>();
        services.AddSingleton<ExternalPublishersViewModel>();
        services.AddSingleton<TransferredPublishersViewModel>();
        // Transient, unlike its neighbours, so each consumer or request gets its own
        // linked-documents view model.
        services.AddTransient<LinkedDocumentsViewModel>();
        services.AddSingleton<PrisonMinistrySettingsViewModel>();
        // ImportWizard calls OnImportCommitCompleteAsync on the shell after
        // commit. Lazy<> breaks the resolution cycle.
        services.AddSingleton<ImportWizardViewModel>(sp =>
        {
            // The wizard's last constructor argument is a lambda built here, so construction is
            // written by hand; every GetRequiredService call throws if that service is not
            // registered when the wizard is first resolved.
            var kartotekaImportService = sp.GetRequiredService<IKartotekaImportService>();
            var dialogService = sp.GetRequiredService<IDialogService>();
            var settingsStore = sp.GetRequiredService<ISettingsStore>();
            var activeServiceYearProvider = sp.GetRequiredService<IActiveServiceYearProvider>();
            var serviceYearService = sp.GetRequiredService<IServiceYearService>();
            // lazyShell.Value is read only inside the callback, after a commit, so the shell is
            // built then or already exists; reading Value here during construction would bring the
            // cycle back.
            var lazyShell = sp.GetRequiredService<Lazy<ShellViewModel>>();
            return new ImportWizardViewModel(
                kartotekaImportService,
                dialogService,
                settingsStore,
                activeServiceYearProvider,
                serviceYearService,
                summary => lazyShell.Value.OnImportCommitCompleteAsync(summary));
        });
        services.AddSingleton<ExportWizardViewModel>();
        services.AddSingleton<ContactExportWizardViewModel>();
        services.AddSingleton<CircuitOverseerVisitExportWizardViewModel>();
        services.AddSingleton<MonthlyReportExportWizardViewModel>();
        services.AddSingleton<S88ExportWizardViewModel>();
        services.AddSingleton<OutsidersExportWizardViewModel>();
        services.AddSingleton<OutsidersImportWizardViewModel>(sp =>
            new OutsidersImportWizardViewModel(
                sp.GetRequiredService<IOutsiderImportService>(),
                sp.GetRequiredService<IDialogService>(),
                () =>
                {
                    // Resolved when the import completes, not when the wizard is built, so the
                    // singleton outsiders list already on screen is the one reloaded and no
                    // construction cycle arises.
                    var vm = sp.GetRequiredService<OutsidersViewModel>();
                    vm.Reload();
                }));
        services.AddSingleton<MonthlyReportImportViewModel>(sp =>
        {
            // Same hand-built pattern as the import wizard: services from the provider, and a
            // completion callback that reaches the shell through Lazy.
            var monthlyReportImportService = sp.GetRequiredService<IMonthlyReportImportService>();
            var dialogService = sp.GetRequiredService<IDialogService>();
            var activeServiceYearProvider = sp.GetRequiredService<IActiveServiceYearProvider>();
            var lazyShell = sp.GetRequiredService<Lazy<ShellViewModel>>();
            return new MonthlyReportImportViewModel(
                monthlyReportImportService,
                dialogService,
                activeServiceYearProvider,
                summary => lazyShell.Value.OnMonthlyReportImportCompleteAsync(summary));
        });
        services.AddSingleton<MeetingScheduleSettingsViewModel>();
        // The choice is made once, on first resolution: the Windows Data Protection API variant on
        // Windows, the user-key variant on other systems; the provider argument is unused.
        services.AddSingleton<ISecretProtector>(_ => OperatingSystem.IsWindows() ? new DpapiSecretProtector() : new UserKeySecretProtector());
        // Registration only; the runner is created on first request, and nothing in this method
        // starts it.
        services.AddSingleton<AutomaticBackupRunner>();
        services.AddSingleton<AutoBackupSettingsViewModel>();
        services.AddSingleton<CongregationSettingsViewModel>();
        services.AddSingleton<CircuitOverseerSettingsViewModel>();
        services.AddSingleton<PioneerThresholdSettingsViewModel>();
        services.AddSingleton<SettingsViewModel>();
        services.AddSingleton<BackupWizardViewModel>();
        services.AddSingleton<RestoreWizardViewModel>();
        // PUBLISHER.s21 import wizard; the shell is notified after a commit
        // (same Lazy<ShellViewModel> cycle break as above).
        services.AddSingleton<PublisherS21ImportWizardViewModel>(sp =>
        {
            // The Lazy is fetched now, but the shell itself is resolved only when an import
            // outcome is reported.
            var lazyShell = sp.GetRequiredService<Lazy<ShellViewModel>>();
            return new PublisherS21ImportWizardViewModel(
                sp.GetRequiredService<IPublisherS21ImportService>(),
                sp.GetRequiredService<IDialogService>(),
                sp.GetRequiredService<IActiveServiceYearProvider>(),
                outcome => lazyShell.Value.OnPublisherS21ImportCompleteAsync(outcome));
        });
        // Contact import wizard; the shell is notified after a commit
        // (same Lazy<ShellViewModel> cycle break as the other wizards above).
        services.AddSingleton<ContactImportWizardViewModel>(sp =>
        {
            // Same cycle break: the contact import summary reaches the shell only after a commit.
            var contactImportService = sp.GetRequiredService<IContactImportService>();
            var dialogService = sp.GetRequiredService<IDialogService>();
            var lazyShell = sp.GetRequiredService<Lazy<ShellViewModel>>();
            return new ContactImportWizardViewModel(
                contactImportService,
                dialogService,
                summary => lazyShell.Value.OnContactImportCompleteAsync(summary));
        });
        services.AddSingleton<MinistryReportBrowserViewModel>();
        services.AddSingleton<PioneerListBrowserViewModel>();
        // This registration is what the Func<MeetingAttendanceBrowserViewModel> factory above
        // resolves; without it that factory would throw when called.
        services.AddSingleton<MeetingAttendanceBrowserViewModel>();

        // Views.
        services.AddSingleton<KartotekaView>();
        // Views are singletons, so each control is built once and reused; an Avalonia control can
        // have only one visual parent, so one view instance cannot be shown in two places at once.
        services.AddSingleton<ServiceReportsView>();
        services.AddSingleton<GroupManagementView>();
        services.AddSingleton<MonthlyReportImportView>();

        // Views are created on first request, so that request has to come from the UI thread the
        // host set up.
        services.AddSingleton<ServiceGroupsReportView>();
        services.AddSingleton<PioneerAnalysisView>();
        services.AddSingleton<CongregationAnalysisView>();
        services.AddSingleton<MinistryReportView>();
        services.AddSingleton<PioneerListView>();
        services.AddSingleton<InactivePublisherListView>();
        services.AddSingleton<MeetingAttendanceView>();
        services.AddSingleton<DocumentsView>();
        services.AddSingleton<SettingsView>();

        // MainWindow + ShellViewModel.
        services.AddSingleton<ShellViewModel>();
        // One main window per provider; resolving it pulls in the shell and whatever the window's
        // constructor needs.
        services.AddSingleton<MainWindow>();

        // Returning the same collection allows chaining; calling the method twice adds every
        // registration again, and the later copies win for single-instance requests.
        return services;
    }
}
