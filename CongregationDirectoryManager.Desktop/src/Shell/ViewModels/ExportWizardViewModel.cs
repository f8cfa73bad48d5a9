/*
 * Drives the three-step S-21 export. Initialize takes the active service year and resets the
 * options, and PickFolder sets the destination folder. Export runs the export service with a
 * progress callback that updates the percentage, count text and current name. It then converts the
 * service summary into an ExportWizardResult. Close opens the folder and raises the close events.
 * Step is the single state value, and a cancellation source created per run is shared with Cancel.
 */
using System.Collections.Generic;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>What an S-21 export wrote: cards written, cards failed and why.</summary>
public sealed record ExportWizardResult(int ExportedCount, int FailureCount, IReadOnlyList<PublisherLoadFailure> Failures);

/// <summary>
/// The S-21 export wizard: the active service year's cards, each group in its own folder, the
/// inactive ones in "Nieczynni" when asked. Step 1 options, step 2 progress, step 3 result.
/// </summary>
public sealed partial class ExportWizardViewModel : ObservableObject
{
    private readonly IKartotekaExportService _exportService;
    private readonly IDialogService _dialogService;
    private readonly IActiveServiceYearProvider _activeYearProvider;
    /// <summary>
    /// One source per export run, shared by ExportAsync and Cancel.
    /// </summary>
    private CancellationTokenSource? _cts;

    public ExportWizardViewModel(
        IKartotekaExportService exportService,
        IDialogService dialogService,
        IActiveServiceYearProvider activeYearProvider)
    {
        ArgumentNullException.ThrowIfNull(exportService);
        ArgumentNullException.ThrowIfNull(dialogService);
        ArgumentNullException.ThrowIfNull(activeYearProvider);
        _exportService = exportService;
        _dialogService = dialogService;
        _activeYearProvider = activeYearProvider;
    }

    /// <summary>Raised when the user closes the result step.</summary>
    public event EventHandler? ExportCompleted;

    /// <summary>Asks the host to close the wizard.</summary>
    public event EventHandler? WizardCloseRequested;

    /// <summary>Set by the host: ends the overlay so that it can be opened again.</summary>
    public Action? RequestRetry { get; set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsConfigStep), nameof(IsProgressStep), nameof(IsResultStep), nameof(IsExportCancelBlocked))]
    [NotifyCanExecuteChangedFor(nameof(ExportCommand))]
    private int _step = 1;

    /// <summary>
    /// Taken from the provider at Initialize; a later change of the active year does not move it.
    /// </summary>
    [ObservableProperty] private int _serviceYear;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ExportCommand))]
    private string _destinationFolder = string.Empty;

    [ObservableProperty] private bool _includeInactive;
    [ObservableProperty] private int _percent;
    [ObservableProperty] private string _progressCountText = string.Empty;
    [ObservableProperty] private string _currentFileName = string.Empty;
    [ObservableProperty] private bool _openFolderOnClose = true;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasFailures))]
    private ExportWizardResult? _result;

    public string Title => Strings.ExportKartotekaMenuItem;
    public bool IsConfigStep => Step == 1;
    public bool IsProgressStep => Step == 2;
    public bool IsResultStep => Step == 3;
    public bool IsExportCancelBlocked => Step == 2;
    public bool HasFailures => Result is { FailureCount: > 0 };

    /// <summary>Starts the wizard afresh on the active service year; the mode does not change an S-21 export.</summary>
    public void Initialize(ExportMode mode)
    {
        // A run still going from an earlier opening is stopped before the reset.
        _cts?.Cancel();
        _cts = null;
        Step = 1;
        ServiceYear = _activeYearProvider.ActiveYear;
        DestinationFolder = string.Empty;
        IncludeInactive = false;
        Percent = 0;
        ProgressCountText = string.Empty;
        CurrentFileName = string.Empty;
        OpenFolderOnClose = true;
        Result = null;
    }

    [RelayCommand]
    private async Task PickFolderAsync()
    {
        var folder = await _dialogService.PickFolderAsync(Strings.DestinationFolderLabel);
        if (!string.IsNullOrEmpty(folder))
            DestinationFolder = folder;
    }

    private bool CanExport() => Step == 1 && !string.IsNullOrWhiteSpace(DestinationFolder);

    [RelayCommand(CanExecute = nameof(CanExport))]
    private async Task ExportAsync()
    {
        _cts = new CancellationTokenSource();
        Step = 2;
        // Callbacks arrive on the context the Progress was created on; 15 of 60 sets 25 percent,
        // and a total of 0 shows 100.
        var progress = new Progress<ExportProgress>(p =>
        {
            Percent = p.Total == 0 ? 100 : p.Processed * 100 / p.Total;
            ProgressCountText = string.Format(Strings.ExportedCardsProgressFormat, p.Processed, p.Total);
            // A missing current name shows as empty.
            CurrentFileName = p.CurrentName ?? string.Empty;
        });
        try
        {
            var summary = await _exportService.ExportServiceYearAsync(ServiceYear, DestinationFolder, IncludeInactive, progress, _cts.Token);
            // The service summary's Exported, Failed and Failures map onto the wizard's own result
            // record.
            Result = new ExportWizardResult(summary.Exported, summary.Failed, summary.Failures);
            Step = 3;
        }
        catch (OperationCanceledException)
        {
            // A cancelled export returns to the options with the folder and switches kept.
            Step = 1;
        }
        catch (Exception ex)
        {
            // Other failures also return to the options before the error shows.
            Step = 1;
            await _dialogService.ShowErrorAsync(Strings.ExportErrorTitle, ex.Message);
        }
    }

    /// <summary>Stops a running export; otherwise ends the wizard without exporting.</summary>
    [RelayCommand]
    public void Cancel()
    {
        // During a run this only signals the token; the step changes when ExportAsync finishes.
        if (Step == 2)
            _cts?.Cancel();
        else
            RequestRetry?.Invoke();
    }

    [RelayCommand]
    private void Close()
    {
        // The folder opens only when at least one card was written.
        if (OpenFolderOnClose && Result is { ExportedCount: > 0 })
            _dialogService.OpenFolder(DestinationFolder);
        WizardCloseRequested?.Invoke(this, EventArgs.Empty);
        ExportCompleted?.Invoke(this, EventArgs.Empty);
    }
}
