/*
 * Runs the main window's view model. Pages, wizards and other view models are resolved from the
 * service provider. The constructor wires cross-page reactions: the active-year chip follows the
 * active year, the publisher list can trigger the S21 import wizard, group changes reload the
 * publisher list, and the prison ministry flag mirrors its settings card. Show swaps the current
 * page and reloads the pages that display stored data. Menu commands open import and export
 * wizards over the main window, and the completion handlers reload the publisher list after
 * imports.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Composition;
using CongregationDirectoryManager.Desktop.Dialogs;
using Microsoft.Extensions.DependencyInjection;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>
/// The main window's view model: the page shown (any view model the ViewLocator has a view for), the
/// import and export menus that open the wizards, the status bar, and the shell's answers to the
/// wizards' commits.
/// </summary>
public sealed partial class ShellViewModel : ObservableObject
{
    private readonly IServiceProvider _services;
    private readonly ShellChip _activeYearChip;

    public ShellViewModel(IServiceProvider services, ShellStatusReporter status, IActiveServiceYearProvider activeYear)
    {
        _services = services;
        Status = status;
        // The chip is kept in a field so the year-change handler can update its value in place.
        _activeYearChip = new ShellChip(Strings.ActiveServiceYearLabel, YearText(activeYear.ActiveYear));
        activeYear.ActiveYearChanged += (_, _) => _activeYearChip.Value = YearText(activeYear.ActiveYear);
        Chips = [_activeYearChip, new ShellChip("Wersja", AppVersion.DisplayText)];
        // The first page goes through Show, so its document refresh also runs at startup.
        Show(services.GetRequiredService<KartotekaViewModel>());
        // A request from the publisher list runs the same command as the import menu entry.
        services.GetRequiredService<PublisherListViewModel>().ImportFromS21Requested += (_, _) => ImportPublisherS21Command.Execute(null);
        // A reload is started without being awaited whenever the group structure changes.
        services.GetRequiredService<Core.Features.PublisherRecords.Application.GroupManagement.GroupManagementViewModel>().GroupStructureChanged += (_, _) => _ = ReloadPublishersAsync();
        var prisonMinistry = services.GetRequiredService<PrisonMinistrySettingsViewModel>();
        // The flag is copied once and then kept in step through the settings card's change event.
        IsPrisonMinistryEnabled = prisonMinistry.IsEnabled;
        prisonMinistry.EnabledChanged += (_, _) => IsPrisonMinistryEnabled = prisonMinistry.IsEnabled;
    }

    /// <summary>Raised by the menu's "check for updates"; App runs the check.</summary>
    public event EventHandler? CheckForUpdatesRequested;

    public ShellStatusReporter Status { get; }

    /// <summary>The service-year selector beside the menu (choose the active year, create a new one).</summary>
    public YearSelectorViewModel YearSelector => Get<YearSelectorViewModel>();

    /// <summary>The status bar's label/value chips: the active service year and the version.</summary>
    public IReadOnlyList<ShellChip> Chips { get; }

    [ObservableProperty]
    public partial object? CurrentPage { get; private set; }

    /// <summary>The prison ministry switch in Ustawienia; the sidebar's prison entries show while it is on.</summary>
    [ObservableProperty]
    public partial bool IsPrisonMinistryEnabled { get; private set; }

    /// <summary>Shows a page; the pages that show stored data read it again each time they are opened.</summary>
    public void Show(object page)
    {
        // The page is set before its refresh. Pages not listed below are shown without any reload.
        CurrentPage = page;
        switch (page)
        {
            case PrisonFacilitiesViewModel facilities:
                facilities.Load();
                break;
            case ExternalPublishersViewModel externalPublishers:
                externalPublishers.Load();
                break;
            case Core.Features.Documents.Application.DocumentsViewModel documents:
                documents.Reload();
                break;
            // For the kartoteka, the document count and the document list are refreshed.
            case KartotekaViewModel kartoteka:
                kartoteka.PersonalData.RefreshDocumentCount();
                kartoteka.RefreshDocuments();
                break;
            case Core.Features.Reports.Groups.Application.ServiceGroupsReportViewModel serviceGroups:
                serviceGroups.Recompute();
                break;
            case Core.Features.Reports.Inactive.Application.InactivePublisherListViewModel inactive:
                inactive.Reload();
                break;
            case Core.Features.Reports.PioneerAnalysis.Application.PioneerAnalysisViewModel pioneerAnalysis:
                pioneerAnalysis.Recompute();
                break;
            case Core.Features.Reports.CongregationAnalysis.Application.CongregationAnalysisReportViewModel congregationAnalysis:
                congregationAnalysis.Recompute();
                break;
            case Core.Features.Outsiders.Application.OutsidersViewModel outsiders:
                outsiders.Reload();
                break;
            case Features.MinistryReporting.ViewModels.MinistryReportBrowserViewModel ministryReport:
                ministryReport.Inner.Reload();
                break;
            case Features.Reports.Pioneers.ViewModels.PioneerListBrowserViewModel pioneers:
                pioneers.Inner.Reload();
                break;
        }
    }

    [RelayCommand]
    private void Navigate(Type page) => Show(_services.GetRequiredService(page));

    [RelayCommand]
    private void CheckForUpdates() => CheckForUpdatesRequested?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// These helpers receive the window even when it is null. Only the outsiders and S88 commands
    /// skip showing when no main window exists.
    /// </summary>
    [RelayCommand]
    private Task ImportKartotekaAsync() => ImportWizardOverlayHelper.ShowInWindowAsync(Get<ImportWizardViewModel>(), Window);

    [RelayCommand]
    private Task ImportContactsAsync() => ContactImportWizardOverlayHelper.ShowInWindowAsync(Get<ContactImportWizardViewModel>(), Window);

    [RelayCommand]
    private Task ImportPublisherS21Async() => PublisherS21ImportWizardOverlayHelper.ShowInWindowAsync(Get<PublisherS21ImportWizardViewModel>(), Window);

    [RelayCommand]
    private Task ExportKartotekaAsync(ExportMode mode) => ExportWizardOverlayHelper.ShowInWindowAsync(Get<ExportWizardViewModel>(), mode, Window);

    [RelayCommand]
    private Task ExportContactsAsync(ExportMode mode) => ContactExportWizardOverlayHelper.ShowInWindowAsync(Get<ContactExportWizardViewModel>(), mode, Window);

    [RelayCommand]
    private Task ExportCircuitVisitAsync() => CircuitOverseerVisitExportWizardOverlayHelper.ShowInWindowAsync(Get<CircuitOverseerVisitExportWizardViewModel>(), Window);

    [RelayCommand]
    private Task ExportMonthlyReportsAsync() => MonthlyReportExportWizardOverlayHelper.ShowInWindowAsync(Get<MonthlyReportExportWizardViewModel>(), Window);

    [RelayCommand]
    private Task ImportOutsidersAsync() => Window is { } window ? OutsidersImportWizardOverlayHelper.ShowOverlayAsync(window, Get<OutsidersImportWizardViewModel>()) : Task.CompletedTask;

    [RelayCommand]
    private Task ExportOutsidersAsync() => Window is { } window ? OutsidersExportWizardOverlayHelper.ShowOverlayAsync(window, Get<OutsidersExportWizardViewModel>()) : Task.CompletedTask;

    [RelayCommand]
    private async Task ExportS88Async()
    {
        var wizard = Get<S88ExportWizardViewModel>();
        // The wizard is reset on every opening, even when no main window exists.
        wizard.Reset();
        if (Window is { } window)
        {
            await S88ExportWizardOverlayHelper.ShowAsync(window, wizard);
        }
    }

    /// <summary>After a kartoteka import: the list reloads and the status bar tells how many came in.</summary>
    public async Task OnImportCommitCompleteAsync(ImportCommitSummary summary)
    {
        await ReloadPublishersAsync();
        Status.Report(StatusSeverity.Success, string.Format(Strings.ImportedPublishersStatusFormat, summary.ImportedPublishers));
    }

    /// <summary>
    /// The other import completions only reload the list and report no status.
    /// </summary>
    public Task OnMonthlyReportImportCompleteAsync(MonthlyReportImportSummary summary) => ReloadPublishersAsync();

    public Task OnPublisherS21ImportCompleteAsync(PublisherS21ImportOutcome outcome) => ReloadPublishersAsync();

    public Task OnContactImportCompleteAsync(ContactImportSummary summary) => ReloadPublishersAsync();

    /// <summary>
    /// The refresh keeps the current selection where possible.
    /// </summary>
    private Task ReloadPublishersAsync() => Get<PublisherListViewModel>().RefreshPreservingSelectionAsync();

    private T Get<T>()
        where T : notnull => _services.GetRequiredService<T>();

    private static Window? Window =>
        (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

    /// <summary>
    /// A year greater than zero is shown as invariant-culture digits. Zero or a negative value is
    /// shown as a dash.
    /// </summary>
    private static string YearText(int year) => year > 0 ? year.ToString(System.Globalization.CultureInfo.InvariantCulture) : "—";
}
