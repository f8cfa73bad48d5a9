using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>
/// The S-88 export wizard: step 1 the service year and the destination file, step 2 the export
/// running, step 3 the result. Hosted by <c>S88ExportWizardOverlayHelper</c>.
/// </summary>
public sealed partial class S88ExportWizardViewModel : ObservableObject
{
    private readonly IMeetingAttendanceS88ExportService _exportService;
    private readonly IActiveServiceYearProvider _activeYear;
    private readonly IDialogService _dialogService;
    private CancellationTokenSource? _exportCts;

    public S88ExportWizardViewModel(
        IMeetingAttendanceS88ExportService exportService,
        IActiveServiceYearProvider activeYear,
        IDialogService dialogService)
    {
        ArgumentNullException.ThrowIfNull(exportService);
        ArgumentNullException.ThrowIfNull(activeYear);
        ArgumentNullException.ThrowIfNull(dialogService);
        _exportService = exportService;
        _activeYear = activeYear;
        _dialogService = dialogService;
    }

    /// <summary>Raised when the wizard is closed after its result.</summary>
    public event Action? Dismissed;

    /// <summary>Raised when the user cancels before anything was written.</summary>
    public event EventHandler? Cancelled;

    public string Title => Strings.ExportS88MenuItem;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsStepOptions), nameof(IsStepProgress), nameof(IsStepResult), nameof(IsExportCancelBlocked), nameof(StepTitle))]
    [NotifyCanExecuteChangedFor(nameof(NextCommand))]
    public partial int Step { get; private set; } = 1;

    [ObservableProperty]
    public partial int Year { get; set; }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(NextCommand))]
    public partial string Destination { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string ResultText { get; private set; } = string.Empty;

    /// <summary>The exported file, once the export succeeded.</summary>
    public S88ExportResult? Result { get; private set; }

    public bool IsStepOptions => Step == 1;

    public bool IsStepProgress => Step == 2;

    public bool IsStepResult => Step == 3;

    public string StepTitle => Step switch
    {
        1 => Title,
        2 => Strings.CreatingDocumentsTitle,
        _ => Strings.ExportResultTitle,
    };

    /// <summary>The export cannot be interrupted once the form is being written.</summary>
    public bool IsExportCancelBlocked => Step == 2;

    /// <summary>Back to the options step for the active service year, each time the wizard opens.</summary>
    public void Reset()
    {
        _exportCts?.Dispose();
        _exportCts = null;
        Step = 1;
        Year = _activeYear.ActiveYear;
        Destination = string.Empty;
        ResultText = string.Empty;
        Result = null;
    }

    [RelayCommand]
    private async Task BrowseAsync()
    {
        var path = await _dialogService.SaveFileAsync(Title, $"S-88_{Year}.pdf", ".pdf", "PDF");
        if (!string.IsNullOrEmpty(path))
        {
            Destination = path;
        }
    }

    private bool CanExecuteNext() => Step == 1 && Year > 0 && !string.IsNullOrWhiteSpace(Destination);

    /// <summary>Writes the year's attendance to the S-88 form at <see cref="Destination"/>.</summary>
    [RelayCommand(CanExecute = nameof(CanExecuteNext))]
    private async Task NextAsync()
    {
        _exportCts = new CancellationTokenSource();
        Step = 2;
        try
        {
            Result = await _exportService.ExportAsync(Year, Destination, _exportCts.Token);
            ResultText = Result.PreviousYear is { } previous
                ? $"Zapisano S-88 za rok służbowy {Result.CurrentYear} (z rokiem {previous}): {Result.FilePath}"
                : $"Zapisano S-88 za rok służbowy {Result.CurrentYear}: {Result.FilePath}";
        }
        catch (Exception ex)
        {
            ResultText = ex.Message;
        }

        Step = 3;
    }

    [RelayCommand]
    private void Cancel()
    {
        if (Step == 1)
        {
            Cancelled?.Invoke(this, EventArgs.Empty);
        }
    }

    [RelayCommand]
    private void Close() => Dismissed?.Invoke();
}
