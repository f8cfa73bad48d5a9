/*
 * Drives a six-step wizard that scans a chosen folder through the import service, lets the user
 * set a target year, mark each found folder as a group, inactive or skipped and order the groups,
 * decide each swapped-name pair, and then commits and shows the result. The scan result is kept in
 * _scan, and its session goes to the commit together with decisions built from the row view
 * models. Each directory row is watched, so including, skipping or retyping a row renumbers the
 * groups at once and refreshes whether Next may run. Initialize resets everything and is meant to
 * be called before each showing.
 */
using System.Collections.ObjectModel;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>One scanned kartoteka folder: included or skipped, a group (numbered by its place) or the inactive set.</summary>
public sealed partial class ImportDirectoryRowViewModel : ObservableObject
{
    public ImportDirectoryRowViewModel(DetectedDirectory directory)
    {
        Directory = directory;
        // The row starts with the kind the scan proposed, and the user may change it later.
        _kind = directory.DefaultKind;
    }

    public DetectedDirectory Directory { get; }
    /// <summary>
    /// An empty relative path means the scanned folder itself, so it is shown as ".".
    /// </summary>
    public string Path => Directory.RelativePath.Length == 0 ? "." : Directory.RelativePath;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsSkipped), nameof(CanReorder))]
    private bool _isIncluded = true;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanReorder))]
    private DirectoryKind _kind;

    /// <summary>
    /// Number and NumberLabel are written only by the wizard's Renumber. A row that is not a group
    /// keeps Number 0.
    /// </summary>
    [ObservableProperty] private int _number;
    [ObservableProperty] private string _numberLabel = string.Empty;
    [ObservableProperty] private bool _canMoveUp;
    [ObservableProperty] private bool _canMoveDown;

    public bool IsSkipped => !IsIncluded;
    /// <summary>
    /// Only included group rows are numbered and can be moved. Inactive and skipped rows keep their
    /// place in the list but are jumped over.
    /// </summary>
    public bool CanReorder => IsIncluded && Kind == DirectoryKind.Group;
}

/// <summary>A swapped-name pair and the user's pick: one person (merged) or two.</summary>
public sealed partial class ImportDuplicateViewModel(SwappedNameCandidate candidate) : ObservableObject
{
    public SwappedNameCandidate Candidate { get; } = candidate;
    public string Label => Candidate.DisplayNameA + " / " + Candidate.DisplayNameB;

    /// <summary>
    /// False keeps the pair as two people. BuildDecisions maps it to KeepSeparate.
    /// </summary>
    [ObservableProperty] private bool _isMerged;
}

/// <summary>A file the import could not use.</summary>
public sealed record ImportFailureRow(string FileName, string Reason);

/// <summary>
/// The kartoteka import wizard: folder (1), service year (2), folders as groups (3), swapped-name
/// pairs (4), progress (5), result (6). After the commit the shell is told through the callback.
/// </summary>
public sealed partial class ImportWizardViewModel : ObservableObject
{
    private readonly IKartotekaImportService _importService;
    private readonly IDialogService _dialogService;
    private readonly ISettingsStore _settingsStore;
    private readonly IActiveServiceYearProvider _activeYearProvider;
    private readonly IServiceYearService _serviceYearService;
    /// <summary>
    /// Awaited after a successful commit. If it throws, CommitAsync catches the exception, reports
    /// it as an import error and steps back.
    /// </summary>
    private readonly Func<ImportCommitSummary, Task> _onCommitted;
    /// <summary>
    /// A new source is created for each commit. It is cancelled by Cancel on the progress step or
    /// by Initialize.
    /// </summary>
    private CancellationTokenSource? _cts;
    /// <summary>
    /// Holds the scan from step 1 until the commit. CommitAsync does nothing while this is null.
    /// </summary>
    private ImportScanResult? _scan;

    public ImportWizardViewModel(
        IKartotekaImportService importService,
        IDialogService dialogService,
        ISettingsStore settingsStore,
        IActiveServiceYearProvider activeYearProvider,
        IServiceYearService serviceYearService,
        Func<ImportCommitSummary, Task> onCommitted)
    {
        ArgumentNullException.ThrowIfNull(importService);
        ArgumentNullException.ThrowIfNull(dialogService);
        ArgumentNullException.ThrowIfNull(settingsStore);
        ArgumentNullException.ThrowIfNull(activeYearProvider);
        ArgumentNullException.ThrowIfNull(serviceYearService);
        ArgumentNullException.ThrowIfNull(onCommitted);
        _importService = importService;
        _dialogService = dialogService;
        _settingsStore = settingsStore;
        _activeYearProvider = activeYearProvider;
        _serviceYearService = serviceYearService;
        _onCommitted = onCommitted;
    }

    /// <summary>Raised when the user closes the result step.</summary>
    public event EventHandler? ImportCompleted;

    public event EventHandler? WizardCloseRequested;

    /// <summary>Set by the host: ends the overlay so that it can be opened again.</summary>
    public Action? RequestRetry { get; set; }

    public ObservableCollection<ImportDirectoryRowViewModel> Directories { get; } = [];
    public ObservableCollection<ImportDuplicateViewModel> Duplicates { get; } = [];
    public ObservableCollection<int> DetectedYears { get; } = [];
    public ObservableCollection<ImportFailureRow> Failures { get; } = [];

    /// <summary>
    /// Step 5 is the running commit: Back is disabled, and Cancel stops the import instead of
    /// closing the wizard.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFolderStep), nameof(IsYearStep), nameof(IsDirectoriesStep), nameof(IsDuplicatesStep),
        nameof(IsProgressStep), nameof(IsResultStep), nameof(IsImportCancelBlocked), nameof(StepTitle), nameof(CanGoBack))]
    [NotifyCanExecuteChangedFor(nameof(NextCommand), nameof(BackCommand))]
    private int _step = 1;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(NextCommand))]
    private string _folder = string.Empty;

    [ObservableProperty] private int _targetYear;
    [ObservableProperty] private int _percent;
    [ObservableProperty] private string _currentFileName = string.Empty;
    [ObservableProperty] private bool _isBusy;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasFailures))]
    private ImportCommitSummary? _result;

    public bool IsFolderStep => Step == 1;
    public bool IsYearStep => Step == 2;
    public bool IsDirectoriesStep => Step == 3;
    public bool IsDuplicatesStep => Step == 4;
    public bool IsProgressStep => Step == 5;
    public bool IsResultStep => Step == 6;
    public bool IsImportCancelBlocked => Step == 5;
    public bool CanGoBack => Step is > 1 and < 5;
    public bool HasFailures => Failures.Count > 0;
    public bool HasDuplicates => Duplicates.Count > 0;

    public string StepTitle => Step switch
    {
        1 => Strings.ImportWizardStepFolderTitle,
        2 => Strings.ImportWizardStepYearTitle,
        3 => Strings.ImportWizardStepDirectoriesTitle,
        4 => Strings.ImportWizardStepSummaryTitle,
        5 => Strings.ImportWizardStepProgressTitle,
        _ => Strings.ImportWizardResultTitle,
    };

    /// <summary>Starts afresh at the folder step, with the last folder used offered again.</summary>
    public void Initialize()
    {
        // Cancels a commit still running from a previous showing before its state is dropped.
        _cts?.Cancel();
        _cts = null;
        _scan = null;
        Step = 1;
        // Offers the folder remembered from the last successful scan. An unset key gives an empty
        // box, which keeps Next disabled.
        Folder = _settingsStore.Get(AppSettingKeys.LastUsedDirectory) ?? string.Empty;
        TargetYear = _activeYearProvider.ActiveYear;
        Percent = 0;
        CurrentFileName = string.Empty;
        Result = null;
        Directories.Clear();
        Duplicates.Clear();
        DetectedYears.Clear();
        Failures.Clear();
        // Raised by hand because clearing Failures does not notify HasFailures, and Result may
        // already have been null.
        OnPropertyChanged(nameof(HasFailures));
    }

    [RelayCommand]
    private async Task PickFolderAsync()
    {
        var folder = await _dialogService.PickFolderAsync(Strings.ImportFolderFieldLabel);
        if (!string.IsNullOrEmpty(folder))
            Folder = folder;
    }

    /// <summary>
    /// Next is disabled while busy and on steps 5 and 6. On step 3 at least one folder must remain
    /// included.
    /// </summary>
    private bool CanGoNext() => !IsBusy && Step switch
    {
        1 => !string.IsNullOrWhiteSpace(Folder),
        2 => TargetYear > 0,
        3 => Directories.Any(d => d.IsIncluded),
        4 => true,
        _ => false,
    };

    /// <summary>
    /// IsBusy and TargetYear are read by CanGoNext but carry no command attribute, so the command
    /// is refreshed by hand when they change.
    /// </summary>
    partial void OnIsBusyChanged(bool value) => NextCommand.NotifyCanExecuteChanged();

    partial void OnTargetYearChanged(int value) => NextCommand.NotifyCanExecuteChanged();

    [RelayCommand(CanExecute = nameof(CanGoNext))]
    private async Task NextAsync()
    {
        // Step 1 scans and moves itself to step 2, and step 2 just advances. Step 3 goes to the
        // pair step only when pairs were found and otherwise commits at once, as step 4 does.
        switch (Step)
        {
            case 1:
                await ScanAsync();
                break;
            case 4:
                await CommitAsync();
                break;
            case 3 when Duplicates.Count == 0:
                await CommitAsync();
                break;
            default:
                Step++;
                break;
        }
    }

    [RelayCommand(CanExecute = nameof(CanGoBack))]
    private void Back() => Step--;

    private async Task ScanAsync()
    {
        IsBusy = true;
        try
        {
            _scan = await _importService.ScanAsync(Folder);
            // The folder is remembered only after the scan succeeds, so a folder that failed is
            // not offered next time.
            _settingsStore.Set(AppSettingKeys.LastUsedDirectory, Folder);
            Directories.Clear();
            // Rows start in the order of the scan's suggested numbers, and Renumber numbers them
            // from that order.
            foreach (var directory in _scan.Preview.Directories.OrderBy(d => d.SuggestedNumber))
                Directories.Add(Watch(new ImportDirectoryRowViewModel(directory)));
            Renumber();
            Duplicates.Clear();
            foreach (var candidate in _scan.Preview.DuplicateCandidates)
                Duplicates.Add(new ImportDuplicateViewModel(candidate));
            OnPropertyChanged(nameof(HasDuplicates));
            DetectedYears.Clear();
            foreach (var year in _scan.Preview.ServiceYears)
                DetectedYears.Add(year.Year);
            // A year that is already active is kept. Only when none is set does the highest year
            // found in the files become the target.
            if (TargetYear <= 0 && DetectedYears.Count > 0)
                TargetYear = DetectedYears.Max();
            Step = 2;
        }
        catch (Exception ex)
        {
            // On failure the wizard stays on step 1 with the folder unchanged, so the user can
            // pick another one.
            await _dialogService.ShowErrorAsync(Strings.ImportErrorTitle, string.Format(Strings.ImportErrorMessageFormat, ex.Message));
        }
        finally
        {
            IsBusy = false;
        }
    }

    private ImportDirectoryRowViewModel Watch(ImportDirectoryRowViewModel row)
    {
        // Number, label and move flags are set by Renumber itself, so only inclusion and kind
        // trigger it and no loop arises.
        row.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName is nameof(ImportDirectoryRowViewModel.IsIncluded) or nameof(ImportDirectoryRowViewModel.Kind))
            {
                Renumber();
                NextCommand.NotifyCanExecuteChanged();
            }
        };
        return row;
    }

    /// <summary>Groups are numbered 1, 2, … in list order; skipped and inactive folders take no number.</summary>
    private void Renumber()
    {
        // Example: for rows A (group), B (inactive), C (group) and D (skipped), groups is [A, C].
        // A gets 1 and can only move down, and C gets 2 and can only move up. B gets 0 with the
        // inactive label, and D gets 0 with an empty label.
        var groups = Directories.Where(d => d.CanReorder).ToList();
        foreach (var row in Directories)
        {
            var index = groups.IndexOf(row);
            row.Number = index + 1;
            row.NumberLabel = index < 0 ? (row.IsIncluded ? Strings.Inactive : string.Empty) : ServiceGroupNaming.Label(index + 1);
            row.CanMoveUp = index > 0;
            row.CanMoveDown = index >= 0 && index < groups.Count - 1;
        }
    }

    [RelayCommand]
    private void MoveUp(ImportDirectoryRowViewModel? row) => Move(row, -1);

    [RelayCommand]
    private void MoveDown(ImportDirectoryRowViewModel? row) => Move(row, +1);

    /// <summary>Swaps the row with the nearest group row above or below it.</summary>
    private void Move(ImportDirectoryRowViewModel? row, int direction)
    {
        if (row is null)
            return;
        // Example: in [A, B, C] with B inactive, moving A down finds C as its neighbour and moves
        // A to C's index, giving [B, C, A]. Rows between the two groups shift by one place.
        var groups = Directories.Where(d => d.CanReorder).ToList();
        var index = groups.IndexOf(row);
        var other = index + direction;
        // The first group cannot move up and the last cannot move down. A row that is not a group
        // is ignored.
        if (index < 0 || other < 0 || other >= groups.Count)
            return;
        Directories.Move(Directories.IndexOf(row), Directories.IndexOf(groups[other]));
        Renumber();
    }

    /// <summary>The decisions: each included folder by its path, each pair by its key.</summary>
    internal ImportDecisions BuildDecisions() => new(
        TargetYear,
        Directories.Where(d => d.IsIncluded)
            .ToDictionary(d => d.Directory.RelativePath, d => new DirectoryDecision(d.Kind, d.Number)),
        Duplicates.ToDictionary(d => d.Candidate.PairKey, d => d.IsMerged ? DuplicateResolution.Merge : DuplicateResolution.KeepSeparate));

    private async Task CommitAsync()
    {
        if (_scan is null)
            return;
        // A fresh source each run means an earlier cancellation cannot stop this commit.
        _cts = new CancellationTokenSource();
        // Entering step 5 disables Back and Next and turns Cancel into a stop request.
        Step = 5;
        // Progress<T> posts reports to the context it was created on, so these writes happen on
        // the UI thread. Integer division rounds down: 3 of 8 files gives 37, and an empty total
        // shows 100.
        var progress = new Progress<ImportProgress>(p =>
        {
            Percent = p.Total == 0 ? 100 : p.Processed * 100 / p.Total;
            CurrentFileName = p.CurrentFile ?? string.Empty;
        });
        try
        {
            var summary = await _importService.CommitAsync(_scan.Session, BuildDecisions(), progress, _cts.Token);
            Result = summary;
            Failures.Clear();
            foreach (var failure in summary.Failures)
                Failures.Add(new ImportFailureRow(System.IO.Path.GetFileName(failure.Source), failure.Reason));
            OnPropertyChanged(nameof(HasFailures));
            // The target year becomes active only when no year was active before. An existing
            // choice is left alone.
            if (_activeYearProvider.ActiveYear == 0)
                _activeYearProvider.SetActiveYear(TargetYear);
            Step = 6;
            await _onCommitted(summary);
        }
        catch (OperationCanceledException)
        {
            // Cancelling returns to the step where Next was pressed: the pair step when pairs
            // exist, otherwise the folder step.
            Step = Duplicates.Count > 0 ? 4 : 3;
        }
        catch (Exception ex)
        {
            Step = Duplicates.Count > 0 ? 4 : 3;
            await _dialogService.ShowErrorAsync(Strings.ImportErrorTitle, string.Format(Strings.ImportErrorMessageFormat, ex.Message));
        }
    }

    /// <summary>Stops a running import; otherwise ends the wizard.</summary>
    [RelayCommand]
    public void Cancel()
    {
        // On step 5 only the token is cancelled, and CommitAsync moves the wizard back when the
        // commit stops. On every other step the host is asked to end the overlay.
        if (Step == 5)
            _cts?.Cancel();
        else
            RequestRetry?.Invoke();
    }

    [RelayCommand]
    private void Close()
    {
        // Raised before ImportCompleted, so handlers of the close request run first.
        WizardCloseRequested?.Invoke(this, EventArgs.Empty);
        ImportCompleted?.Invoke(this, EventArgs.Empty);
    }
}
