/*
 * Runs a three-step wizard that imports S-21 PDF files into the publisher records. Picked paths
 * build up in a bounded list, and every change rescans the whole list on a background thread; that
 * scan fills the file rows and enables Next. Next turns the scan's person, its matches and its
 * group numbers into options. After that, each change of match or group re-runs a synchronous
 * projection that only previews the outcome. Commit sends the same decisions to the service again,
 * fills in the result texts, moves to step 3 and then awaits the caller's callback.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;
using System.Linq;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>
/// Steps: <c>1</c> = file selection, <c>2</c> = publisher decisions
/// over the projected outcome, <c>3</c> = result.
/// </summary>
public sealed partial class PublisherS21ImportWizardViewModel : ObservableObject
{
    private readonly IPublisherS21ImportService _importService;
    private readonly IDialogService _dialogService;
    private readonly IActiveServiceYearProvider _activeYearProvider;
    /// <summary>
    /// Awaited only after a commit succeeds, and only after the wizard has already switched to the
    /// result step.
    /// </summary>
    private readonly Func<PublisherS21ImportOutcome, Task> _onCommitted;
    /// <summary>
    /// Paths are unique without regard to case, and there are never more than
    /// S21FileSelection.MaximumCount of them; the oldest path is dropped first.
    /// </summary>
    private readonly List<string> _paths = [];
    /// <summary>
    /// Holds the last scan that succeeded. It is null before the first scan and after Reset, and a
    /// failed rescan leaves the previous scan in place.
    /// </summary>
    private PublisherS21ScanResult? _scan;
    /// <summary>
    /// Captured at each rescan. Labels, the coverage check and the decisions all use this copy
    /// rather than asking the provider again, and 0 is treated as no active year.
    /// </summary>
    private int _activeYear;
    /// <summary>
    /// Backing field that Next and SelectDefaultGroup assign directly, so that setting it does not
    /// trigger Reproject through the public setter.
    /// </summary>
    private GroupOptionViewModel? _selectedGroup;

    public event EventHandler? WizardCloseRequested;

    public PublisherS21ImportWizardViewModel(
        IPublisherS21ImportService importService,
        IDialogService dialogService,
        IActiveServiceYearProvider activeYearProvider,
        Func<PublisherS21ImportOutcome, Task> onCommitted)
    {
        ArgumentNullException.ThrowIfNull(importService);
        ArgumentNullException.ThrowIfNull(dialogService);
        ArgumentNullException.ThrowIfNull(activeYearProvider);
        ArgumentNullException.ThrowIfNull(onCommitted);
        _importService = importService;
        _dialogService = dialogService;
        _activeYearProvider = activeYearProvider;
        _onCommitted = onCommitted;
    }

    /// <summary>
    /// Changing Step also re-evaluates Next, because CanGoNext depends on Step as well as on the
    /// scan.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsStepFiles), nameof(IsStepReview),
        nameof(IsStepResult), nameof(StepTitle)), NotifyCanExecuteChangedFor(nameof(NextCommand))]
    private int _step = 1;

    public bool IsStepFiles => Step == 1;
    public bool IsStepReview => Step == 2;
    public bool IsStepResult => Step == 3;
    /// <summary>
    /// Any step other than 1 or 2 shows the result title.
    /// </summary>
    public string StepTitle => Step switch
    {
        1 => Strings.PublisherS21StepFilesTitle,
        2 => Strings.PublisherS21StepReviewTitle,
        _ => Strings.ImportWizardResultTitle,
    };

    /// <summary>All scanned files — consistent ones and problem rows.</summary>
    public ObservableCollection<S21FileRowViewModel> Files { get; } = [];

    [ObservableProperty]
    private string _selectedFilesText = string.Empty;

    /// <summary>At least one file in the selection cannot be used for import.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasBlockingError))]
    private string? _blockingError;

    /// <summary>
    /// Computed from the collection and not raised by its changes, so the rebuild and Reset raise
    /// HasFiles themselves.
    /// </summary>
    public bool HasFiles => Files.Count > 0;
    public bool HasBlockingError => BlockingError is not null;

    [ObservableProperty]
    private string _personText = string.Empty;

    /// <summary>Same person as exactly one publisher on the list.</summary>
    [ObservableProperty]
    private string? _exactMatchText;

    /// <summary>Same person lookalikes to choose among, plus the new-publisher option.</summary>
    public ObservableCollection<MatchOptionViewModel> MatchOptions { get; } = [];

    [ObservableProperty]
    private string? _noMatchText;

    [ObservableProperty]
    private bool _hasCandidates;

    /// <summary>The file under the active year decides its group number; otherwise the person is recorded without one.</summary>
    [ObservableProperty]
    private bool _coversActiveYear;

    public ObservableCollection<GroupOptionViewModel> GroupOptions { get; } = [];

    public GroupOptionViewModel? SelectedGroup
    {
        get => _selectedGroup;
        set
        {
            // A null value is ignored, so the view cannot clear the selection. Reproject runs only
            // when the value actually changed.
            if (value is null || !SetProperty(ref _selectedGroup, value))
            {
                return;
            }
            Reproject();
        }
    }

    [ObservableProperty]
    private string _groupLabel = string.Empty;

    [ObservableProperty]
    private string _noActiveYearText = string.Empty;

    /// <summary>The outcome of the current decisions (step 2).</summary>
    public ObservableCollection<S21YearRowViewModel> Years { get; } = [];

    [ObservableProperty]
    private string? _reactivateText;

    /// <summary>Committing would write nothing at all.</summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(CommitCommand))]
    private bool _isNothingToImport;

    [ObservableProperty]
    private string _resultPublisherText = string.Empty;

    [ObservableProperty]
    private string _resultNewCardsText = string.Empty;

    [ObservableProperty]
    private string _resultFilledCardsText = string.Empty;

    [ObservableProperty]
    private string _resultUnchangedCardsText = string.Empty;

    [ObservableProperty]
    private string _resultGroupText = string.Empty;

    [RelayCommand]
    private async Task PickFilesAsync()
    {
        var picked = await _dialogService.OpenS21PdfFilesAsync(Strings.PublisherS21StepFilesTitle);
        // Reads at most MaximumCount entries from a single pick and skips any path already listed.
        // When the list is full, adding one more pushes the count one over the limit, and index 0
        // is removed, so the newest picks win.
        for (var i = 0; i < Math.Min(picked.Count, S21FileSelection.MaximumCount); i++)
        {
            if (_paths.Any(p => string.Equals(p, picked[i], StringComparison.OrdinalIgnoreCase)))
            {
                continue;
            }
            _paths.Add(picked[i]);
            if (_paths.Count > S21FileSelection.MaximumCount)
            {
                _paths.RemoveAt(0);
            }
        }
        // The wizard returns to step 1 after a rescan because its match and group options were
        // built from the previous scan.
        await RebuildScanAsync();
        if (Step != 1)
        {
            Step = 1;
        }
    }

    [RelayCommand]
    private async Task RemoveFileAsync(S21FileRowViewModel? row)
    {
        if (row is null)
        {
            return;
        }
        // Uses the same case-insensitive comparison as the duplicate check in PickFilesAsync, so
        // removing a row also removes every spelling of that path.
        _paths.RemoveAll(p => string.Equals(p, row.Path, StringComparison.OrdinalIgnoreCase));
        await RebuildScanAsync();
    }

    private async Task RebuildScanAsync()
    {
        // A snapshot is taken so that the background scan never reads the list while the UI thread
        // changes it.
        var paths = _paths.ToList();
        _activeYear = _activeYearProvider.ActiveYear;
        PublisherS21ScanResult scan;
        try
        {
            // Only PublisherRepositoryException is caught here; any other exception escapes the
            // command.
            scan = await Task.Run(() => _importService.ScanAsync(paths, _activeYear));
        }
        catch (PublisherRepositoryException ex)
        {
            await _dialogService.ShowErrorAsync(Strings.ImportErrorTitle, ex.Message);
            // On failure the rows, the scan and the blocking error keep their earlier values, even
            // though the path list has already changed.
            return;
        }
        _scan = scan;
        Files.Clear();
        foreach (var file in scan.Files)
        {
            // Readable S-21 files come first and failures are listed after them.
            Files.Add(S21FileRowViewModel.Consistent(file, exactDuplicate: false));
        }
        foreach (var failure in scan.Failures)
        {
            // A file that is not an S-21 (or cannot be read) is listed with the reason.
            Files.Add(S21FileRowViewModel.Failure(failure));
        }
        OnPropertyChanged(nameof(HasFiles));
        // If no file is usable, the empty-selection message replaces the service's own blocking
        // error, even when failure rows exist.
        BlockingError = scan.Files.Count == 0
            ? Strings.PublisherS21SelectionEmptyMessage
            : scan.BlockingError;
        // Up to ten names are shown. For example, thirteen rows give ten names plus the
        // more-format filled in with 3.
        var names = Files.Take(10).Select(r => Path.GetFileName(r.Path)).ToList();
        if (Files.Count > names.Count)
        {
            names.Add(string.Format(CultureInfo.CurrentCulture,
                Strings.PublisherS21SelectionMoreFormat, Files.Count - names.Count));
        }
        SelectedFilesText = names.Count == 0 ? string.Empty : string.Join(", ", names);
        // CanGoNext reads _scan, which raises no notification, so Next has to be refreshed by
        // hand.
        NextCommand.NotifyCanExecuteChanged();
    }

    private bool CanGoNext()
    {
        return Step == 1 && _scan is { CanImport: true };
    }

    [RelayCommand(CanExecute = nameof(CanGoNext))]
    private void Next()
    {
        var scan = _scan;
        // Checked again because the command can run without its CanExecute being consulted.
        if (scan is not { CanImport: true })
        {
            return;
        }

        // The person being decided on, in the S-21 spelling.
        var person = scan.Person;
        var dates = FormatDates(person.DateOfBirth, person.DateOfBaptism);
        var gender = person.Gender switch
        {
            Gender.Male => Strings.GenderMale,
            Gender.Female => Strings.GenderFemale,
            _ => null,
        };
        // Empty parts are dropped: a gender other than male or female becomes null and is left
        // out. The dates part always stays, because FormatDates puts dashes in place of missing
        // values.
        PersonText = string.Join(" · ", new[] { person.DisplayName, dates, gender }
            .Where(s => !string.IsNullOrEmpty(s)));

        var exact = scan.ExactMatch;
        ExactMatchText = exact is null
            ? null
            : string.Format(CultureInfo.CurrentCulture, Strings.PublisherS21ExactMatchFormat, exact.DisplayName);
        // Lookalikes are offered only when there is no exact match, because an exact match is used
        // without asking.
        HasCandidates = scan.ExactMatch is null && scan.NameCandidates.Count > 0;
        NoMatchText = scan.ExactMatch is null && !HasCandidates
            ? Strings.PublisherS21NoMatchMessage
            : null;
        MatchOptions.Clear();
        if (HasCandidates)
        {
            foreach (var candidate in scan.NameCandidates)
            {
                MatchOptions.Add(new MatchOptionViewModel(
                    this,
                    candidate,
                    string.Format(CultureInfo.CurrentCulture, Strings.PublisherS21SamePersonFormat, candidate.DisplayName)
                        + (candidate.IsDeleted ? " " + Strings.PublisherS21DeletedSuffix : string.Empty),
                    FormatDates(candidate.DateOfBirth, candidate.DateOfBaptism)));
            }
            // The new-publisher option carries a null match and always comes last; the first
            // lookalike starts out selected.
            MatchOptions.Add(new MatchOptionViewModel(this, null, Strings.PublisherS21NewPublisherOption, string.Empty));
            MatchOptions[0].IsSelected = true;
        }

        // True only for a non-zero active year when at least one scanned file has that service
        // year.
        CoversActiveYear = _activeYear != 0
            && scan.Files.Any(f => f.ServiceYear == _activeYear);
        GroupLabel = string.Format(CultureInfo.CurrentCulture, Strings.PublisherS21GroupLabelFormat, _activeYear);
        NoActiveYearText = string.Format(CultureInfo.CurrentCulture,
            Strings.PublisherS21NoActiveYearHintFormat, _activeYear);
        // Cleared first so that SelectDefaultGroup always assigns an option from the rebuilt list
        // and raises SelectedGroup.
        _selectedGroup = null;
        GroupOptions.Clear();
        // The no-group option has a null number. It is the fallback and also the default when the
        // match has no group.
        GroupOptions.Add(new GroupOptionViewModel(Strings.NoGroupOption, null));
        foreach (var number in scan.ActiveYearGroupNumbers)
        {
            GroupOptions.Add(new GroupOptionViewModel(ServiceGroupNaming.Label(number), number));
        }
        SelectDefaultGroup();

        // Step must be 2 before Reproject runs, because Reproject returns early on any other step.
        Step = 2;
        Reproject();
    }

    internal void OnMatchSelected(MatchOptionViewModel selected)
    {
        // Keeps the match options single-select, then resets the group to suit the new match and
        // refreshes the preview.
        foreach (var option in MatchOptions)
        {
            if (!ReferenceEquals(option, selected))
            {
                option.IsSelected = false;
            }
        }
        SelectDefaultGroup();
        Reproject();
    }

    /// <summary>Defaults to the selected lookalike's group; any choice may be overridden.</summary>
    private void SelectDefaultGroup()
    {
        var current = SelectedMatch;
        var wanted = current?.ActiveYearGroupNumber;
        // A null wanted number matches the no-group option. If the match's group is missing from
        // the active-year numbers, say group 4 when only 1 and 2 are listed, the first option (no
        // group) is used.
        var option = GroupOptions.FirstOrDefault(g => g.Number == wanted) ?? GroupOptions.FirstOrDefault();
        // This path bypasses the setter and never reprojects, so its callers run Reproject
        // themselves.
        if (option is null || ReferenceEquals(option, _selectedGroup))
        {
            return;
        }
        _selectedGroup = option;
        OnPropertyChanged(nameof(SelectedGroup));
    }

    private PublisherS21Match? SelectedMatch
    {
        get
        {
            // An exact match takes precedence. Otherwise the checked option's match is used, which
            // is null for the new-publisher option or when nothing is checked.
            var exact = _scan?.ExactMatch;
            if (exact is not null)
            {
                return exact;
            }
            return MatchOptions.FirstOrDefault(o => o.IsSelected)?.Match;
        }
    }

    private PublisherS21ImportDecisions Decisions()
    {
        // The group number is sent only when a file covers the active year. Otherwise it is null,
        // whatever group was selected.
        return new PublisherS21ImportDecisions(
            ActiveYear: _activeYear,
            TargetPublisherKey: SelectedMatch?.PublisherKey,
            GroupNumber: CoversActiveYear ? _selectedGroup?.Number : null);
    }

    /// <summary>Ephemeral preview — never committed; <c>commit</c> recomputes.</summary>
    private void Reproject()
    {
        if (Step != 2 || _scan is null)
        {
            return;
        }
        Years.Clear();
        try
        {
            // The projection runs synchronously on the calling thread, unlike the scan and the
            // commit.
            var outcome = _importService.Project(_scan.Session, Decisions());
            foreach (var year in outcome.Years)
            {
                Years.Add(S21YearRowViewModel.From(year));
            }
            ReactivateText = outcome.Reactivated
                ? string.Format(CultureInfo.CurrentCulture, Strings.PublisherS21ReactivateHintFormat, _activeYear)
                : null;
            // Changing this also re-evaluates Commit, which is disabled when the projected outcome
            // changes nothing.
            IsNothingToImport = outcome.IsUnchanged;
        }
        catch (PublisherRepositoryException ex)
        {
            // On failure the preview stays empty and Commit stays enabled. The error dialog is not
            // awaited because Reproject is synchronous.
            ReactivateText = null;
            IsNothingToImport = false;
            _ = _dialogService.ShowErrorAsync(Strings.ImportErrorTitle, ex.Message);
        }
    }

    [RelayCommand]
    private void Back()
    {
        // The decisions are kept, but Next rebuilds all of them from the scan.
        Step = 1;
    }

    private bool CanCommit()
    {
        return !IsNothingToImport;
    }

    [RelayCommand(CanExecute = nameof(CanCommit))]
    private async Task CommitAsync()
    {
        if (_scan is null)
        {
            return;
        }
        // The session and the decisions are read on the UI thread before the background commit
        // starts.
        var session = _scan.Session;
        var decisions = Decisions();
        PublisherS21ImportOutcome outcome;
        try
        {
            outcome = await Task.Run(() => _importService.Commit(session, decisions));
        }
        catch (PublisherRepositoryException ex)
        {
            // Committed nothing — the list is unchanged.
            await _dialogService.ShowErrorAsync(Strings.ImportErrorTitle, ex.Message);
            return;
        }

        ResultPublisherText = outcome.PublisherCreated
            ? string.Format(CultureInfo.CurrentCulture, Strings.PublisherS21ResultAddedFormat, outcome.DisplayName)
            : string.Format(CultureInfo.CurrentCulture, Strings.PublisherS21ResultUpdatedFormat, outcome.DisplayName);
        ResultNewCardsText = outcome.NewCards == 0
            ? Strings.PublisherS21ResultNoNewCards
            : string.Format(CultureInfo.CurrentCulture, Strings.PublisherS21ResultNewCardsFormat, outcome.NewCards,
                YearsWith(outcome, PublisherS21CardAction.Added));
        // The filled count also lists years whose cards were revived.
        ResultFilledCardsText = outcome.FilledCards == 0
            ? Strings.PublisherS21ResultNoFilledCards
            : string.Format(CultureInfo.CurrentCulture, Strings.PublisherS21ResultFilledCardsFormat, outcome.FilledCards,
                YearsWith(outcome, PublisherS21CardAction.Filled, PublisherS21CardAction.ReviveCard));
        ResultUnchangedCardsText = string.Format(CultureInfo.CurrentCulture,
            Strings.PublisherS21ResultUnchangedCardsFormat, outcome.UnchangedCards,
            YearsWith(outcome, PublisherS21CardAction.Unchanged));
        // Left empty when no card lacks a group; exactly one such card uses the singular text.
        ResultGroupText = outcome.CardsWithoutGroup == 0
            ? string.Empty
            : string.Format(CultureInfo.CurrentCulture,
                outcome.CardsWithoutGroup == 1 ? Strings.PublisherS21ResultGroupNoneSingular : Strings.PublisherS21ResultGroupNoneFormat,
                outcome.CardsWithoutGroup);

        // The result step is shown before the callback is awaited, and an exception from the
        // callback escapes the command.
        Step = 3;
        await _onCommitted(outcome);
    }

    /// <summary>Which service years took this kind of card, separated by commas.</summary>
    private static string YearsWith(PublisherS21ImportOutcome outcome, params PublisherS21CardAction[] actions)
    {
        // Years keep the order they have in the outcome.
        var years = outcome.Years
            .Where(y => actions.Contains(y.Action))
            .Select(y => y.ServiceYear.ToString())
            .ToList();
        // An em dash is returned when no year has any of the given actions.
        return years.Count == 0 ? "—" : string.Join(", ", years);
    }

    [RelayCommand]
    private void Close()
    {
        WizardCloseRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Clears between dialog presentations.</summary>
    public void Reset()
    {
        Step = 1;
        _paths.Clear();
        _scan = null;
        // Cleared without raising SelectedGroup; GroupOptions is emptied just after.
        _selectedGroup = null;
        Files.Clear();
        OnPropertyChanged(nameof(HasFiles));
        MatchOptions.Clear();
        GroupOptions.Clear();
        Years.Clear();
        SelectedFilesText = string.Empty;
        BlockingError = null;
        PersonText = string.Empty;
        ExactMatchText = null;
        NoMatchText = null;
        HasCandidates = false;
        CoversActiveYear = false;
        ReactivateText = null;
        IsNothingToImport = false;
        // Next depends on _scan, which was just cleared, so its CanExecute must be refreshed.
        NextCommand.NotifyCanExecuteChanged();
    }

    private static string FormatDates(string? dateOfBirth, string? dateOfBaptism)
    {
        // A blank or whitespace date is shown as an em dash, so the result always has both
        // placeholders filled.
        return string.Format(CultureInfo.CurrentCulture, Strings.PublisherS21DatesFormat,
            string.IsNullOrWhiteSpace(dateOfBirth) ? "—" : dateOfBirth,
            string.IsNullOrWhiteSpace(dateOfBaptism) ? "—" : dateOfBaptism);
    }
}
