/*
 * Runs the contact import wizard. The import service scans the chosen sheet files into rows, and
 * each row becomes a review section with a default action and an apply choice per field. The
 * sections are then turned into decisions, which the service commits on a background task. The
 * wizard moves through numbered pages, and each Page change raises the step flags and re-evaluates
 * Next and Back. The summary counts are computed from the sections whenever they are read, so they
 * are raised by hand before the import page shows. Initialize clears the files, passwords, scan
 * and sections for a fresh run.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using ExcelDataReader.Exceptions;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>One label/value line of a review section.</summary>
public sealed record ContactReviewLineViewModel(string Label, string Value, bool HasIcon = false);

/// <summary>
/// One scanned row in the review: the person, what the row will do (its action among
/// <see cref="Actions"/>) and the fields it can write, each with its apply choice.
/// </summary>
public sealed partial class ContactReviewSectionViewModel : ObservableObject
{
    public ContactReviewSectionViewModel(ContactScanRow row)
    {
        Row = row;
        // The match is the candidate whose key equals the row's matched key; it is null when no
        // candidate carries that key.
        var match = row.Candidates.FirstOrDefault(c => c.Key == row.MatchedPublisherKey);
        Fields =
        [
            new ContactFieldViewModel(Strings.AddressLabel, match?.Address ?? "", row.IncomingAddress),
            new ContactFieldViewModel(Strings.PhoneLabel, match?.Phone ?? "", row.IncomingPhone, isPhone: true),
            new ContactFieldViewModel(Strings.EmergencyContactLabel, match?.Emergency ?? "", row.IncomingEmergency),
        ];
        // Fields compare old and new only when a publisher matched; otherwise the old value is
        // empty and there is nothing to compare against.
        foreach (var field in Fields)
            field.SetMode(diffMode: match is not null);

        // Actions has one Update per candidate, then the three fixed choices, so Skip is always
        // present and the First calls below always find an entry.
        Actions = row.Candidates.Select(c => new ContactActionOption(ContactRowAction.Update, c.Key, c.DisplayName))
            .Append(new ContactActionOption(ContactRowAction.CreateActive, "", Strings.NewActivePublishersLabel))
            .Append(new ContactActionOption(ContactRowAction.CreateInactive, "", Strings.NewInactivePublishersLabel))
            .Append(new ContactActionOption(ContactRowAction.Skip, "", Strings.SkippedLabel))
            .ToList();
        // A single match is updated; anything else is left to the user and skipped until then.
        _selectedAction = match is not null
            ? Actions.First(a => a.TargetKey == match.Key)
            : Actions.First(a => a.Kind == ContactRowAction.Skip);
        // Rows that did not match start expanded, so the ones that need a decision are open first.
        _isExpanded = row.Status != ContactMatchStatus.Matched;
    }

    public ContactScanRow Row { get; }
    public IReadOnlyList<ContactFieldViewModel> Fields { get; }
    public IReadOnlyList<ContactActionOption> Actions { get; }

    /// <summary>
    /// Changing the action raises TagLabel too, so the row's tag follows the chosen action.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TagLabel))]
    private ContactActionOption _selectedAction;

    [ObservableProperty] private bool _isExpanded;

    /// <summary>Set by the wizard while matched rows are hidden.</summary>
    [ObservableProperty] private bool _isHidden;

    /// <summary>
    /// Trim drops the space when a name part is empty, e.g. last name "Nowak" with an empty first
    /// name gives "Nowak".
    /// </summary>
    public string Title => $"{Row.SuggestedLastName} {Row.SuggestedFirstName}".Trim();
    public bool IsMatched => Row.Status == ContactMatchStatus.Matched;
    public string TagLabel => SelectedAction.Label;

    /// <summary>
    /// A line reads "old → new" only when the field shows the old value and it changed; otherwise
    /// it shows just the new value. EffectiveApply becomes the line's icon flag.
    /// </summary>
    public IReadOnlyList<ContactReviewLineViewModel> Lines =>
        Fields.Select(f => new ContactReviewLineViewModel(f.Label, f.ShowOld && f.Changed ? $"{f.OldValue} → {f.NewValue}" : f.NewValue, f.EffectiveApply)).ToList();

    [RelayCommand]
    private void ToggleExpanded() => IsExpanded = !IsExpanded;

    /// <summary>
    /// Fields 0, 1 and 2 are address, phone and emergency contact, in the order the constructor
    /// builds them. A target key is sent only for Update.
    /// </summary>
    public ContactRowDecision ToDecision() => new(
        Row.RowId, SelectedAction.Kind,
        SelectedAction.Kind == ContactRowAction.Update ? SelectedAction.TargetKey : null,
        Row.SuggestedFirstName, Row.SuggestedLastName,
        Fields[0].ToDecision(), Fields[1].ToDecision(), Fields[2].ToDecision());
}

/// <summary>
/// The contact import wizard: pick sheets (Excel or the editable PDF; a protected file asks for
/// its password), review each row's match and action, see what will be written, write it.
/// </summary>
public sealed partial class ContactImportWizardViewModel : ObservableObject
{
    /// <summary>
    /// The pages are consecutive numbers, so Back's Page-- moves exactly one step: Review goes to
    /// File and Import goes to Review.
    /// </summary>
    private const int FilePage = 1, ReviewPage = 2, ImportPage = 3, WorkingPage = 4, ResultPage = 5;

    private readonly IContactImportService _importService;
    private readonly IDialogService _dialogService;
    private readonly Func<ContactImportSummary, Task> _onCommitted;
    private readonly List<string> _files = [];
    /// <summary>
    /// Passwords are keyed by the exact file path, so a path can be asked for only once per scan
    /// loop.
    /// </summary>
    private readonly Dictionary<string, string> _passwords = new(StringComparer.Ordinal);
    private ContactScanResult? _scan;

    public ContactImportWizardViewModel(
        IContactImportService importService,
        IDialogService dialogService,
        Func<ContactImportSummary, Task> onCommitted)
    {
        ArgumentNullException.ThrowIfNull(importService);
        ArgumentNullException.ThrowIfNull(dialogService);
        ArgumentNullException.ThrowIfNull(onCommitted);
        _importService = importService;
        _dialogService = dialogService;
        _onCommitted = onCommitted;
    }

    /// <summary>Raised when the user closes the result page.</summary>
    public event EventHandler? ImportCompleted;

    public event EventHandler? WizardCloseRequested;

    /// <summary>Set by the host: ends the overlay so that it can be opened again.</summary>
    public Action? RequestRetry { get; set; }

    public ObservableCollection<string> ChosenFileDisplayNames { get; } = [];
    public ObservableCollection<ContactReviewSectionViewModel> ReviewSections { get; } = [];

    /// <summary>
    /// Every page flag and both commands depend on Page, so each change raises them all together.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFileStepActive), nameof(IsReviewStepActive), nameof(IsImportPage), nameof(IsResultPage),
        nameof(IsWorking), nameof(HasRunResult), nameof(ShowStepper), nameof(StepTitle), nameof(IsCancelBlocked))]
    [NotifyCanExecuteChangedFor(nameof(NextCommand), nameof(BackCommand))]
    private int _page = FilePage;

    [ObservableProperty] private int _filterProgressPercentage;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowReviewAllMatchedHint))]
    private bool _filterAllRowsMatchedStorageState;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowWriteErrorsSummary))]
    private ContactImportSummary? _runResult;

    public bool IsFileStepActive => Page == FilePage;
    public bool IsReviewStepActive => Page == ReviewPage;
    public bool IsImportPage => Page == ImportPage;
    public bool IsWorking => Page == WorkingPage;
    public bool IsResultPage => Page == ResultPage;
    /// <summary>
    /// Back is enabled only on the review and import pages, the only ones with an earlier step to
    /// return to.
    /// </summary>
    public bool HasRunResult => Page is ReviewPage or ImportPage;
    public bool ShowStepper => Page != ResultPage;
    public bool IsCancelBlocked => Page == WorkingPage;
    public string StepTitle => Strings.ImportContactsMenuItem;

    /// <summary>Label of the "hide matched rows" switch.</summary>
    public string DisplayLabel => "Ukryj dopasowane wiersze";

    /// <summary>
    /// Turning the switch on hides only the matched sections; turning it off shows every section
    /// again.
    /// </summary>
    partial void OnFilterAllRowsMatchedStorageStateChanged(bool value)
    {
        foreach (var section in ReviewSections)
            section.IsHidden = value && section.IsMatched;
    }

    /// <summary>
    /// True when the switch is on and every row is matched, so the list looks empty. It is also
    /// true with zero sections, since All over an empty list is true.
    /// </summary>
    public bool ShowReviewAllMatchedHint => FilterAllRowsMatchedStorageState && ReviewSections.All(s => s.IsMatched);
    /// <summary>
    /// For example, 3 matched rows out of 5 fill the format with 3 and 5.
    /// </summary>
    public string ReviewRowCountHint => string.Format(Strings.MatchedCountFormat, ReviewSections.Count(s => s.IsMatched), ReviewSections.Count);
    public bool ShowWriteErrorsSummary => RunResult is { Failures.Count: > 0 };

    private IEnumerable<ContactRowDecision> Decisions => ReviewSections.Select(s => s.ToDecision());
    public int ResultSheetRows => ReviewSections.Count;
    /// <summary>
    /// Distinct counts a publisher once, even when two rows update it.
    /// </summary>
    public int ResultUpdatedPublishers => Decisions.Where(d => d.Action == ContactRowAction.Update).Select(d => d.TargetPublisherKey).Distinct().Count();
    /// <summary>
    /// Fields count for every row that is not skipped, creates included; e.g. a create applying
    /// address and phone adds 2.
    /// </summary>
    public int ResultFieldsToSave => Decisions.Where(d => d.Action != ContactRowAction.Skip).Sum(d => new[] { d.Address, d.Phone, d.Emergency }.Count(f => f.Apply));
    public int ResultNewActivePublishers => Decisions.Count(d => d.Action == ContactRowAction.CreateActive);
    public int ResultNewInactivePublishers => Decisions.Count(d => d.Action == ContactRowAction.CreateInactive);
    public int ResultSkippedRows => Decisions.Count(d => d.Action == ContactRowAction.Skip);
    /// <summary>
    /// Only unmatched rows left on Skip count; a matched row that the user skipped is not
    /// unresolved.
    /// </summary>
    public int ResultUnresolvedRows => ReviewSections.Count(s => s.SelectedAction.Kind == ContactRowAction.Skip && !s.IsMatched);
    public bool ShowFailedSummaryHint => ResultUnresolvedRows > 0;

    /// <summary>Starts afresh on the file page.</summary>
    public void Initialize()
    {
        _files.Clear();
        _passwords.Clear();
        _scan = null;
        ChosenFileDisplayNames.Clear();
        ReviewSections.Clear();
        RunResult = null;
        FilterProgressPercentage = 0;
        Page = FilePage;
    }

    [RelayCommand]
    private async Task AddFilesAsync()
    {
        // Paths already chosen are skipped, case-insensitively. Can-execute is re-raised because
        // the file count is not an observable property.
        foreach (var path in await _dialogService.OpenContactFilesAsync(Strings.ContactSheetsFieldLabel))
        {
            if (_files.Contains(path, StringComparer.OrdinalIgnoreCase))
                continue;
            _files.Add(path);
            ChosenFileDisplayNames.Add(Path.GetFileName(path));
        }

        NextCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// The working and result pages return false, so Next is disabled during the write and after
    /// it.
    /// </summary>
    private bool CanGoNext() => Page switch
    {
        FilePage => _files.Count > 0,
        ReviewPage => true,
        ImportPage => true,
        _ => false,
    };

    [RelayCommand(CanExecute = nameof(CanGoNext))]
    private async Task NextAsync()
    {
        switch (Page)
        {
            case FilePage:
                await ScanAsync();
                break;
            case ReviewPage:
                RaiseSummary();
                Page = ImportPage;
                break;
            case ImportPage:
                await CommitAsync();
                break;
        }
    }

    [RelayCommand(CanExecute = nameof(HasRunResult))]
    private void Back() => Page--;

    /// <summary>Scans the chosen files; a protected file asks for its password and the scan runs again.</summary>
    private async Task ScanAsync()
    {
        // Each password request prompts, stores the answer and retries the whole scan with every
        // password stored so far. An empty or cancelled prompt stops on the file page.
        while (true)
        {
            try
            {
                _scan = _importService.Scan(_files, _passwords);
                break;
            }
            catch (ContactSheetPasswordRequiredException ex)
            {
                var password = await _dialogService.ShowPasswordPromptAsync(Strings.ImportContactsMenuItem, ex.Message);
                if (string.IsNullOrEmpty(password))
                    return;
                _passwords[ex.FilePath] = password;
            }
            catch (Exception ex) when (ex is ContactSheetFormatException or IOException or InvalidOperationException or ExcelReaderException)
            {
                await _dialogService.ShowErrorAsync(Strings.ImportErrorTitle, string.Format(Strings.ImportContactsErrorMessageFormat, ex.Message));
                return;
            }
        }

        // The partial method runs only when the switch changes, so the filter is reapplied by hand
        // to the new sections, and the computed hints are raised.
        ReviewSections.Clear();
        foreach (var row in _scan.Preview.Rows)
            ReviewSections.Add(new ContactReviewSectionViewModel(row));
        OnFilterAllRowsMatchedStorageStateChanged(FilterAllRowsMatchedStorageState);
        OnPropertyChanged(nameof(ReviewRowCountHint));
        OnPropertyChanged(nameof(ShowReviewAllMatchedHint));
        Page = ReviewPage;
    }

    private void RaiseSummary()
    {
        foreach (var name in new[]
                 {
                     nameof(ResultSheetRows), nameof(ResultUpdatedPublishers), nameof(ResultFieldsToSave), nameof(ResultNewActivePublishers),
                     nameof(ResultNewInactivePublishers), nameof(ResultSkippedRows), nameof(ResultUnresolvedRows), nameof(ShowFailedSummaryHint),
                 })
            OnPropertyChanged(name);
    }

    private async Task CommitAsync()
    {
        if (_scan is null)
            return;
        // The working page disables Next and Back and blocks Cancel while the write runs.
        Page = WorkingPage;
        var decisions = new ContactImportDecisions(Decisions.ToList());
        // Integer percent, e.g. 7 of 20 processed gives 35; a total of zero reports 100, which
        // avoids dividing by zero.
        var progress = new Progress<ContactImportProgress>(p => FilterProgressPercentage = p.Total == 0 ? 100 : p.Processed * 100 / p.Total);
        try
        {
            // Progress is created before Task.Run, so its reports are raised on the context it
            // captured, not on the worker thread.
            RunResult = await Task.Run(() => _importService.Commit(_scan.Session, decisions, progress));
            Page = ResultPage;
            await _onCommitted(RunResult);
        }
        catch (Exception ex)
        {
            // A failed write goes back to the import page, so the user can try again from the
            // summary.
            Page = ImportPage;
            await _dialogService.ShowErrorAsync(Strings.ImportErrorTitle, string.Format(Strings.ImportContactsErrorMessageFormat, ex.Message));
        }
    }

    [RelayCommand]
    private void ExpandAllReviewSections()
    {
        foreach (var section in ReviewSections)
            section.IsExpanded = true;
    }

    [RelayCommand]
    private void CollapseAllReviewSections()
    {
        foreach (var section in ReviewSections)
            section.IsExpanded = false;
    }

    /// <summary>Ends the wizard without importing; the write itself runs to its end.</summary>
    [RelayCommand]
    public void Cancel()
    {
        // Cancel does nothing while the write is running; on any other page it asks the host to
        // end the overlay.
        if (!IsWorking)
            RequestRetry?.Invoke();
    }

    [RelayCommand]
    private void Complete()
    {
        // The close request goes out before completion is announced.
        WizardCloseRequested?.Invoke(this, EventArgs.Empty);
        ImportCompleted?.Invoke(this, EventArgs.Empty);
    }
}
