/*
 * Collects export settings on step 1, runs the export service with progress on step 2 and shows
 * the count of written files on step 3. The settings live in observable properties that Reset
 * restores. The constructor calls Reset, and Cancel calls it again after the result step, so the
 * next opening starts from the defaults. A cancellation source is made for each run and is used
 * only while step 2 is shown. Cancel is the single exit: depending on the step, it stops the run,
 * closes the wizard or asks the host to end the overlay.
 */
using System.Collections.Generic;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>
/// The monthly-report export wizard: one empty report sheet per service group of the active year
/// for the chosen month, as PDF form, Excel or both, optionally password-protected. The result
/// step's Close runs through <see cref="CancelCommand"/>; closing resets the wizard.
/// </summary>
public sealed partial class MonthlyReportExportWizardViewModel : ObservableObject
{
    private readonly IMonthlyReportExportService _exportService;
    private readonly IDialogService _dialogService;
    private readonly IActiveServiceYearProvider _activeYearProvider;
    private CancellationTokenSource? _cts;

    public MonthlyReportExportWizardViewModel(
        IMonthlyReportExportService exportService,
        IDialogService dialogService,
        IActiveServiceYearProvider activeYearProvider)
    {
        ArgumentNullException.ThrowIfNull(exportService);
        ArgumentNullException.ThrowIfNull(dialogService);
        ArgumentNullException.ThrowIfNull(activeYearProvider);
        _exportService = exportService;
        _dialogService = dialogService;
        _activeYearProvider = activeYearProvider;
        Reset();
    }

    public event EventHandler? ExportCompleted;

    public event EventHandler? WizardCloseRequested;

    /// <summary>Set by the host: ends the overlay so that it can be opened again.</summary>
    public Action? RequestRetry { get; set; }

    /// <summary>
    /// Each step change re-evaluates BeginGeneration, so the command is off during and after a run.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsSettingsStep), nameof(IsGeneratingVisible), nameof(IsResultStep), nameof(IsExportCancelBlocked))]
    [NotifyCanExecuteChangedFor(nameof(BeginGenerationCommand))]
    private int _step = 1;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FormatPdf), nameof(FormatXlsx), nameof(FormatBoth))]
    private MonthlyReportFormat _format = MonthlyReportFormat.Pdf;

    /// <summary>
    /// Index into DefaultMonthOptions for the month to export.
    /// </summary>
    [ObservableProperty] private int _defaultMonthIndex;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(BeginGenerationCommand))]
    private string _destinationFolder = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(BeginGenerationCommand))]
    private bool _protectWithPassword;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(BeginGenerationCommand))]
    private string _password = string.Empty;

    [ObservableProperty] private bool _revealPassword;
    [ObservableProperty] private bool _shouldOpenFolder = true;
    [ObservableProperty] private int _percent;
    [ObservableProperty] private string _progressCountText = string.Empty;

    [ObservableProperty] private MonthlyReportExportSummary? _result;

    public string DialogTitle => Strings.MonthlyReportExportIntro;
    public IReadOnlyList<string> DefaultMonthOptions => MonthlyReportColumns.MonthNames;
    public bool FormatPdf => Format == MonthlyReportFormat.Pdf;
    public bool FormatXlsx => Format == MonthlyReportFormat.Xlsx;
    public bool FormatBoth => Format == MonthlyReportFormat.Both;
    public bool IsSettingsStep => Step == 1;
    public bool IsGeneratingVisible => Step == 2;
    public bool IsResultStep => Step == 3;
    public bool IsExportCancelBlocked => Step == 2;

    /// <summary>
    /// Counts written files against written plus failed: 5 written and 1 failure pass 5 and 6 to
    /// the format. The destination follows on a new line, then the failure count when there is one.
    /// </summary>
    public string ResultSummaryText => Result is null
        ? string.Empty
        : string.Format(Strings.CreatedFilesProgressFormat, Result.FilesWritten, Result.FilesWritten + Result.Failures.Count) + Environment.NewLine + Result.DestinationFolder
          + (Result.Failures.Count > 0 ? string.Format(Strings.FailuresCountFormat, Result.Failures.Count) : string.Empty);

    /// <summary>
    /// ResultSummaryText is computed, so it is raised whenever Result changes.
    /// </summary>
    partial void OnResultChanged(MonthlyReportExportSummary? value) => OnPropertyChanged(nameof(ResultSummaryText));

    /// <summary>Back to step 1 with the defaults: PDF, the month before this one, no password.</summary>
    public void Reset()
    {
        _cts = null;
        Step = 1;
        Format = MonthlyReportFormat.Pdf;
        // Adding 11 and taking the remainder by 12 steps one place back with wrap-around: ordinal
        // 5 gives 4, and ordinal 0 gives 11.
        DefaultMonthIndex = (ServiceMonthPosition.Of(DateOnly.FromDateTime(DateTime.Today)).Ordinal + 11) % 12;
        DestinationFolder = string.Empty;
        ProtectWithPassword = false;
        Password = string.Empty;
        RevealPassword = false;
        ShouldOpenFolder = true;
        Percent = 0;
        ProgressCountText = string.Empty;
        Result = null;
    }

    [RelayCommand] private void UseFormatPdf() => Format = MonthlyReportFormat.Pdf;

    [RelayCommand] private void UseFormatXlsx() => Format = MonthlyReportFormat.Xlsx;

    [RelayCommand] private void UseFormatBoth() => Format = MonthlyReportFormat.Both;

    [RelayCommand]
    private async Task BrowseDestinationAsync()
    {
        var folder = await _dialogService.PickFolderAsync(Strings.DestinationFolderLabel);
        if (!string.IsNullOrEmpty(folder))
            DestinationFolder = folder;
    }

    /// <summary>
    /// Generation needs step 1 and a destination. When protection is on, it also needs a non-empty
    /// password.
    /// </summary>
    private bool CanBeginGeneration() =>
        Step == 1 && !string.IsNullOrWhiteSpace(DestinationFolder) && (!ProtectWithPassword || Password.Length > 0);

    [RelayCommand(CanExecute = nameof(CanBeginGeneration))]
    private async Task BeginGenerationAsync()
    {
        _cts = new CancellationTokenSource();
        Step = 2;
        // The month index is clamped to 0..11, and the password is passed only when protection is
        // on, null otherwise. The year is always the active one.
        var request = new MonthlyReportExportRequest(_activeYearProvider.ActiveYear, Math.Clamp(DefaultMonthIndex, 0, 11), Format,
            DestinationFolder, ProtectWithPassword ? Password : null);
        var progress = new Progress<ExportProgress>(p =>
        {
            // Percent is an integer that rounds down, and an empty total counts as complete. The
            // count text uses the same format as the result summary.
            Percent = p.Total == 0 ? 100 : p.Processed * 100 / p.Total;
            ProgressCountText = string.Format(Strings.CreatedFilesProgressFormat, p.Processed, p.Total);
        });
        try
        {
            Result = await _exportService.ExportAsync(request, progress, _cts.Token);
            Step = 3;
        }
        catch (OperationCanceledException)
        {
            // A cancelled run returns to the settings with every choice kept.
            Step = 1;
        }
        catch (Exception ex)
        {
            // An error also returns to step 1 with the settings kept, and shows the exception
            // message as it is.
            Step = 1;
            await _dialogService.ShowErrorAsync(Strings.ExportErrorTitle, ex.Message);
        }
    }

    /// <summary>
    /// Stops a running export; on the result step it closes the wizard (opening the folder when
    /// asked) and resets it; on the settings step it ends the wizard.
    /// </summary>
    [RelayCommand]
    public void Cancel()
    {
        // While exporting, Cancel only signals the token. BeginGenerationAsync moves back to step
        // 1 when the service stops.
        if (Step == 2)
        {
            _cts?.Cancel();
            return;
        }

        if (!IsResultStep)
        {
            RequestRetry?.Invoke();
            return;
        }

        // The folder is opened only when the user asked for it and at least one file was written.
        if (ShouldOpenFolder && Result is { FilesWritten: > 0 })
            _dialogService.OpenFolder(DestinationFolder);
        // Reset runs before the events, so the wizard is already at its defaults when the host
        // sees it close.
        Reset();
        WizardCloseRequested?.Invoke(this, EventArgs.Empty);
        ExportCompleted?.Invoke(this, EventArgs.Empty);
    }
}
