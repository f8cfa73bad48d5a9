using System.Collections.Immutable;
using System.ComponentModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Features.Reports.Inactive.Application;
using CongregationDirectoryManager.Core.Features.Reports.Inactive.Domain;
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

/// <summary>
/// View-model of the Services → Publishers page (master-detail). Loads every
/// publisher once, then filters/searches/group-sorts in memory; loading runs off
/// the UI thread. The detail pane edits one row under explicit Save. Row-level operations
/// (file I/O, election/R-4 re-checks) are delegated to <see cref="PublisherListRow"/>.
/// </summary>
public sealed partial class PublisherListViewModel : ObservableObject
{
    private readonly IPublisherRepository _repository;
    private readonly IDialogService _dialogService;
    private readonly IStatusReporter _statusReporter;
    private readonly ISettingsStore _settingsStore;
    private readonly IActiveServiceYearProvider _activeYearProvider;
    private readonly IPublisherEditService _editService;
    private readonly IKartotekaExportService _exportService;

    // Navigates to Services → Analysis → Pioneers; null when there is no
    // AnalysisViewModel (tests construct the list view-model alone).
    private readonly IPioneerAnalysisNavigator? _analysisNavigator;

    // The selected row whose property changes are forwarded to the selection-dependent properties.
    private PublisherListRow? _observedRow;

    private readonly List<Publisher> _allPublishers = new();
    private List<PublisherListRow> _ownedRows = new();
    private readonly string _rootDirectory;
    private bool _loadingFilters;

    // The Group preference the user last set. `CanGroup` is recomputed after every
    // load (the number field decides availability) and may force `IsGrouped` off for
    // display; the preference must survive that and come back when the field does.
    private bool _groupedPreference = true;
    private bool _suppressGroupedPersist;

    // Initial load started off the UI thread by BeginInitialLoad.
    private (bool IncludeDeleted, Task<LoadResult> Task)? _initialLoad;

    public PublisherListViewModel(
        IPublisherRepository repository,
        RootDirectory rootDirectory,
        IDialogService dialogService,
        IStatusReporter statusReporter,
        ISettingsStore settingsStore,
        IActiveServiceYearProvider activeYearProvider,
        IPublisherEditService editService,
        IKartotekaExportService exportService,
        IPioneerAnalysisNavigator? analysisNavigator = null)
    {
        ArgumentNullException.ThrowIfNull(repository);
        ArgumentNullException.ThrowIfNull(rootDirectory);
        ArgumentNullException.ThrowIfNull(dialogService);
        ArgumentNullException.ThrowIfNull(statusReporter);
        ArgumentNullException.ThrowIfNull(settingsStore);
        ArgumentNullException.ThrowIfNull(activeYearProvider);
        ArgumentNullException.ThrowIfNull(editService);
        ArgumentNullException.ThrowIfNull(exportService);
        _repository = repository;
        _dialogService = dialogService;
        _rootDirectory = rootDirectory.Path;
        _statusReporter = statusReporter;
        _settingsStore = settingsStore;
        _activeYearProvider = activeYearProvider;
        _editService = editService;
        _exportService = exportService;
        _analysisNavigator = analysisNavigator;
        _activeYearProvider.ActiveYearChanged += OnActiveYearChanged;

        // Restore the last-used options without echoing them back.
        _loadingFilters = true;
        try
        {
            // The preference is read before IsGrouped is set. RefreshGroupingAvailability later
            // compares IsGrouped against this field, not against the checkbox state.
            _groupedPreference = settingsStore.Get(AppSettingKeys.PublisherListGrouped);
            IsGrouped = _groupedPreference;
            ShowPublishers = settingsStore.Get(AppSettingKeys.PublisherListShowPublishers);
            ShowPioneers = settingsStore.Get(AppSettingKeys.PublisherListShowPioneers);
            ShowInactive = settingsStore.Get(AppSettingKeys.PublisherListShowInactive);
            ShowDeleted = settingsStore.Get(AppSettingKeys.PublisherListShowDeleted);
        }
        finally
        {
            _loadingFilters = false;
        }
    }

    /// <summary>Opens this page's 👤 Pioneers analysis tab.</summary>
    [RelayCommand]
    private void OpenPioneerAnalysis()
    {
        _analysisNavigator?.OpenPioneerAnalysis();
    }

    private async void OnActiveYearChanged(object? sender, EventArgs e)
    {
        // A year change discards the pending initial load and reloads the list.
        _initialLoad = null;
        try
        {
            // This is an async void event handler, so nothing awaits it. Every exception must be
            // caught here, or it would escape to the synchronisation context.
            await LoadCommand.ExecuteAsync(null);
        }
        catch (PublisherRepositoryException ex)
        {
            ReportYearReloadFailure(ex);
        }
        catch (Exception ex)
        {
            ReportYearReloadFailure(ex);
        }
    }

    /// <summary>
    /// Single reporting path for a failed year-change reload. Reaching it from a
    /// <c>catch</c> that doesn't report would leave the list on the previous year
    /// with no indication the reload failed.
    /// </summary>
    private void ReportYearReloadFailure(Exception ex)
    {
        // The message is formatted with the invariant culture, so the text does not vary with the
        // thread culture.
        var message = string.Format(CultureInfo.InvariantCulture, Strings.YearReloadErrorFormat, ex.Message);
        _statusReporter.Report(StatusSeverity.Error, message);
        StatusText = message;
    }

    /// <summary>
    /// Every non-transferred publisher, for selection pickers (the group chooser).
    /// Computed: the list is rebuilt wholesale on every load and reactivation, so
    /// there is no stale copy to refresh.
    /// </summary>
    public IReadOnlyList<Publisher> AllPublishers => _allPublishers.Where(p => !p.IsExcludedFromStatistics).ToList();

    /// <summary>The active service year the page shows.</summary>
    public int ActiveYear => _activeYearProvider.ActiveYear;

    /// <summary>
    /// The congregation root directory (kartoteka holder) shown in the page header
    /// and passed on to dialogs (e.g. the birthday report's output location).
    /// </summary>
    public string RootDirectoryPath => _rootDirectory;

    /// <summary>The rows currently displayed (filtered / grouped).</summary>
    [ObservableProperty]
    public partial IReadOnlyList<PublisherListItem> Items { get; private set; } = Array.Empty<PublisherListItem>();

    /// <summary>Name search text; case- and diacritic-insensitive, instant on every keystroke.</summary>
    [ObservableProperty]
    public partial string SearchText { get; set; } = "";

    /// <summary>Grouped by service group (number, then Inactive) versus a flat alphabetical list.</summary>
    [ObservableProperty]
    public partial bool IsGrouped { get; set; } = true;

    /// <summary>
    /// True while at least one loaded publisher has a service group number; the page
    /// binds this to grey out the Group checkbox when there is nothing to group by.
    /// </summary>
    [ObservableProperty]
    public partial bool CanGroup { get; private set; } = true;

    /// <summary>Whether to show publishers who are neither pioneers nor Inactive.</summary>
    [ObservableProperty]
    public partial bool ShowPublishers { get; set; } = true;

    /// <summary>Whether to show pioneers (currently-appointed FT entries).</summary>
    [ObservableProperty]
    public partial bool ShowPioneers { get; set; } = true;

    /// <summary>Whether to show the Inactive group.</summary>
    [ObservableProperty]
    public partial bool ShowInactive { get; set; }

    /// <summary>Whether to show soft-deleted publishers. Switching it reloads the list.</summary>
    [ObservableProperty]
    public partial bool ShowDeleted { get; set; }

    /// <summary>The selected detail pane; null when nothing is selected.</summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(RefreshSelectedCommand))]
    [NotifyCanExecuteChangedFor(nameof(BeginRemarksEditCommand))]
    [NotifyCanExecuteChangedFor(nameof(MoveSelectedToInactiveCommand))]
    [NotifyCanExecuteChangedFor(nameof(AddSelectedToGroupCommand))]
    [NotifyCanExecuteChangedFor(nameof(ExportSelectedS21Command))]
    [NotifyPropertyChangedFor(nameof(IsSelectedInactive))]
    [NotifyPropertyChangedFor(nameof(IsSelectedInactiveCandidate))]
    [NotifyPropertyChangedFor(nameof(SelectedInactiveStreak))]
    [NotifyPropertyChangedFor(nameof(InactiveCandidateMessage))]
    [NotifyPropertyChangedFor(nameof(IsSelectedPioneer))]
    [NotifyPropertyChangedFor(nameof(ProfileEditSectionLabel))]
    [NotifyPropertyChangedFor(nameof(PioneerPeriodLabel))]
    [NotifyPropertyChangedFor(nameof(PioneerPeriodWindowHint))]
    [NotifyPropertyChangedFor(nameof(ServiceStartLabel))]
    public partial PublisherListRow? SelectedRow { get; set; }

    /// <summary>True when the selected entry is already flagged Inactive.</summary>
    public bool IsSelectedInactive => SelectedRow?.Publisher.IsInactive == true;

    /// <summary>True when a still-active entry shows the continuous non-activity marker.</summary>
    public bool IsSelectedInactiveCandidate => !IsSelectedInactive && SelectedInactivity.IsInactiveCandidate;

    /// <summary>Active years in a row without a report — the N behind the inline marker.</summary>
    public int SelectedInactiveStreak => SelectedInactivity.Streak;

    /// <summary>Confirmation text for moving this entry to the Inactive group.</summary>
    public string InactiveCandidateMessage => string.Format(Strings.InactiveCandidateMessageFormat, SelectedInactiveStreak);

    /// <summary>The selected entry's inactivity state under the current settings.</summary>
    private InactivityStatus SelectedInactivity
    {
        get
        {
            // The selection is read once, so the null check and the detection use the same row.
            PublisherListRow? row = SelectedRow;
            return row is null
                ? InactivityStatus.Active
                : InactivePublisherDetector.Detect(
                    row.Publisher,
                    DateTime.Today,
                    _settingsStore.Get(AppSettingKeys.InactivePublisherThreshold));
        }
    }

    public event EventHandler? ImportFromS21Requested;

    /// <summary>Message from the last load or action.</summary>
    [ObservableProperty]
    public partial string StatusText { get; set; } = "";

    /// <summary>True while loading, so the view can show a busy indicator.</summary>
    [ObservableProperty]
    public partial bool IsBusy { get; set; }

    /// <summary>
    /// True while the 📋 Remarks section is in edit mode. The section is
    /// read-only by default; Edit opens the annual remark + pioneer-period editors so a
    /// misclick can't alter data.
    /// </summary>
    [ObservableProperty]
    public partial bool RemarksEditing { get; private set; }

    /// <summary>The editable TOTAL remark draft shown in the view while remarks edit.</summary>
    [ObservableProperty]
    public partial string RemarksDraft { get; set; } = "";

    /// <summary>
    /// True when the selected entry holds a full-time appointment; it picks the
    /// caption of the profile edit section.
    /// </summary>
    public bool IsSelectedPioneer => SelectedRow?.IsFullTimeAppointed == true;

    public string ProfileEditSectionLabel =>
        IsSelectedPioneer ? Strings.PioneerPeriodAndAnnualRemarks : Strings.ServiceStartAndAnnualRemarks;

    /// <summary>
    /// The selected publisher's pioneer period for its active service year.
    /// Empty when nothing is selected.
    /// </summary>
    public string PioneerPeriodLabel
    {
        get
        {
            PublisherListRow? row = SelectedRow;
            return row is null
                ? ""
                : PioneerPeriodFormatting.DescribeRange(
                    row.Publisher.Details.PioneerServiceStartMonth,
                    row.Publisher.Details.PioneerServiceEndMonth,
                    row.Publisher.ActiveServiceYear);
        }
    }

    /// <summary>
    /// When the selected publisher started serving in its active service year.
    /// Empty when nothing is selected.
    /// </summary>
    public string ServiceStartLabel
    {
        get
        {
            PublisherListRow? row = SelectedRow;
            return row is null
                ? ""
                : PioneerPeriodFormatting.DescribeStart(
                    row.Publisher.Details.ServiceStartMonth,
                    row.Publisher.ActiveServiceYear);
        }
    }

    /// <summary>
    /// Hint describing the months of the active service year the pioneer period
    /// refers to. Empty when nothing is selected.
    /// </summary>
    public string PioneerPeriodWindowHint => SelectedRow is null
        ? ""
        : PioneerPeriodFormatting.WindowHint(ActiveYear);

    /// <summary>Choices for the pioneer period's first month: "From start of <YEAR>" then the twelve months of the service year.</summary>
    [ObservableProperty]
    public partial IReadOnlyList<PeriodMonthOption> PeriodStartOptions { get; private set; } = Array.Empty<PeriodMonthOption>();

    /// <summary>Choices for the pioneer period's last month: "To end of <YEAR>" then the twelve months of the service year.</summary>
    [ObservableProperty]
    public partial IReadOnlyList<PeriodMonthOption> PeriodEndOptions { get; private set; } = Array.Empty<PeriodMonthOption>();

    /// <summary>Editable first-month selection while remarks edit (mirrors the combo's SelectedItem).</summary>
    [ObservableProperty]
    public partial PeriodMonthOption? PeriodStartDraft { get; set; }

    /// <summary>Editable last-month selection while remarks edit (mirrors the combo's SelectedItem).</summary>
    [ObservableProperty]
    public partial PeriodMonthOption? PeriodEndDraft { get; set; }

    /// <summary>
    /// Editable draft of the when-service-began selection while remarks edit
    /// ("From start of <YEAR>" or a month).
    /// </summary>
    [ObservableProperty]
    public partial PeriodMonthOption? ServiceStartDraft { get; set; }

    /// <summary>Starts the initial load off the UI thread; later calls keep the first load.</summary>
    public void BeginInitialLoad()
    {
        var includeDeleted = ShowDeleted;
        // ShowDeleted is copied before Task.Run, so the background lambda never reads view-model
        // state. The flag is stored with the task, so a consumer can check whether the load
        // matches the current option. `??=` keeps the first task if it is called again.
        _initialLoad ??= (includeDeleted, Task.Run(() => _repository.LoadAll(includeDeleted)));
        // The list takes the result as soon as it arrives, back on the caller's (UI) thread.
        ReloadAfterFilterChange();
    }

    /// <summary>Reloads from disk, keeping the selected publisher when it still exists.</summary>
    public Task RefreshPreservingSelectionAsync() => LoadCommand.ExecuteAsync(null);

    /// <summary>Selects the first visible entry when nothing is selected (screen entry convenience).</summary>
    public void SelectFirstAvailable()
    {
        if (SelectedRow is null)
        {
            SelectedRow = Items.OfType<PublisherListRow>().FirstOrDefault();
        }
    }

    /// <summary>
    /// Selects the publisher whose Key matches the given one, making its list row
    /// visible first when the row kind is filtered out. False when no publisher has
    /// that Key or no list row shows it after the filters are adjusted.
    /// </summary>
    public bool TrySelectByKey(string publisherKey)
    {
        ArgumentNullException.ThrowIfNull(publisherKey);
        Publisher? publisher = _allPublishers.FirstOrDefault(
            p => string.Equals(p.Key, publisherKey, StringComparison.Ordinal));
        if (publisher is null)
        {
            return false;
        }

        // Clearing the search raises OnSearchTextChanged, which rebuilds Items synchronously
        // before the row lookup below.
        if (!string.IsNullOrEmpty(SearchText))
        {
            SearchText = "";
        }

        // Turning on a category checkbox goes through OnFilterChanged, which persists the option
        // and rebuilds Items before the lookup.
        EnsureCategoryVisible(publisher);
        PublisherListRow? row = Items.OfType<PublisherListRow>()
            .FirstOrDefault(r => string.Equals(r.Publisher.Key, publisherKey, StringComparison.Ordinal));
        if (row is null)
        {
            // The row can still be missing. The year filter or the Deleted/not-deleted split may
            // hide the publisher, and neither is changed here.
            return false;
        }

        SelectedRow = row;
        return true;
    }

    [RelayCommand(CanExecute = nameof(HasSelection))]
    private Task RefreshSelectedAsync()
    {
        return SelectedRow is null ? Task.CompletedTask : ReloadSelectedAsync(SelectedRow.Publisher.Key);
    }

    /// <summary>
    /// Enters the remarks card's edit mode: copies the current values into drafts so
    /// a misclick never alters data. Save / Cancel leave edit mode.
    /// </summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void BeginRemarksEdit()
    {
        PublisherListRow? row = SelectedRow;
        if (row is null)
        {
            return;
        }

        RemarksDraft = row.Publisher.Details.TotalRemarks;
        int serviceYear = ActiveYear;
        PeriodStartOptions = BuildPeriodOptions(serviceYear, isStart: true);
        PeriodEndOptions = BuildPeriodOptions(serviceYear, isStart: false);
        PeriodStartDraft = FindOption(PeriodStartOptions, row.Publisher.Details.PioneerServiceStartMonth);
        PeriodEndDraft = FindOption(PeriodEndOptions, row.Publisher.Details.PioneerServiceEndMonth);
        // Service start uses the start options, so an unset month maps to the "From start of"
        // entry.
        ServiceStartDraft = FindOption(PeriodStartOptions, row.Publisher.Details.ServiceStartMonth);
        RemarksEditing = true;
    }

    // First-month options lead with the whole-service-year choice, the twelve months
    // after; last-month options are "whole service year" then the same months.
    private static IReadOnlyList<PeriodMonthOption> BuildPeriodOptions(int serviceYear, bool isStart)
    {
        // Capacity 13 means one whole-year entry plus twelve months. A null ordinal stands for the
        // whole service year.
        var options = new List<PeriodMonthOption>(13) { new((int?)null, isStart ? Strings.PeriodFromStartOfYear : Strings.PeriodToEndOfYear) };
        for (int ordinal = 0; ordinal < 12; ordinal++)
        {
            // Ordinals 0 to 11 count months from the start of the service year, not calendar
            // months.
            options.Add(new PeriodMonthOption(ordinal, PioneerPeriodFormatting.MonthYearLabel(ordinal, serviceYear)));
        }

        return options;
    }

    private static PeriodMonthOption FindOption(IReadOnlyList<PeriodMonthOption> options, int? ordinal)
        => options.FirstOrDefault(o => o.Ordinal == ordinal) ?? options[0];

    [RelayCommand]
    private void CancelRemarksEdit()
    {
        RemarksEditing = false;
    }

    /// <summary>
    /// Sets <see cref="ShowDeleted"/> without reloading, then stores the option.
    /// For the pageless group dialog, which lists deleted-but-remembered numbers
    /// behind a temporary override of the option.
    /// </summary>
    public void SetShowDeletedSilently(bool value)
    {
        // An unchanged value returns early, so nothing is written to the settings store.
        if (ShowDeleted == value)
        {
            return;
        }

        // The flag makes OnShowDeletedChanged skip its reload and persistence. The setting is
        // written explicitly below instead.
        _loadingFilters = true;
        try
        {
            ShowDeleted = value;
        }
        finally
        {
            _loadingFilters = false;
        }

        _settingsStore.Set(AppSettingKeys.PublisherListShowDeleted, value);
    }

    private async void ReloadAfterFilterChange()
    {
        try
        {
            await LoadCommand.ExecuteAsync(null);
        }
        catch (PublisherRepositoryException ex)
        {
            ReportYearReloadFailure(ex);
        }
        catch (Exception ex)
        {
            ReportYearReloadFailure(ex);
        }
    }

    // Persists every filter change and keeps rebuilds off while the saved
    // options are being restored.
    private void OnFilterChanged(SettingDefinition<bool> definition, bool value)
    {
        if (_loadingFilters)
        {
            return;
        }

        _settingsStore.Set(definition, value);
        RebuildItems();
    }

    partial void OnSearchTextChanged(string value)
    {
        RebuildItems();
    }

    partial void OnIsGroupedChanged(bool value)
    {
        if (_suppressGroupedPersist)
        {
            return;
        }

        _groupedPreference = value;
        // OnFilterChanged persists the value and rebuilds Items. While the flag is set (during
        // restore), only the preference field above changes.
        OnFilterChanged(AppSettingKeys.PublisherListGrouped, value);
    }

    partial void OnShowPublishersChanged(bool value)
    {
        OnFilterChanged(AppSettingKeys.PublisherListShowPublishers, value);
    }

    partial void OnShowPioneersChanged(bool value)
    {
        OnFilterChanged(AppSettingKeys.PublisherListShowPioneers, value);
    }

    partial void OnShowInactiveChanged(bool value)
    {
        OnFilterChanged(AppSettingKeys.PublisherListShowInactive, value);
    }

    // The deleted set comes from the repository, so switching it reloads instead of rebuilding.
    partial void OnShowDeletedChanged(bool value)
    {
        if (_loadingFilters)
        {
            return;
        }

        _settingsStore.Set(AppSettingKeys.PublisherListShowDeleted, value);
        // Deleted entries exist only in a load that includes them, so a rebuild alone would show
        // stale data.
        ReloadAfterFilterChange();
    }

    partial void OnSelectedRowChanged(PublisherListRow? oldValue, PublisherListRow? newValue)
    {
        // Edit mode ends on every selection change, including a rebuild that reselects the same
        // key. Drafts taken from one publisher are never left open against another row.
        RemarksEditing = false;
        // The old row is unsubscribed before the new one is subscribed. Only one row at a time
        // forwards changes, and replaced rows stop calling back.
        if (_observedRow is not null)
        {
            _observedRow.PropertyChanged -= OnObservedRowPropertyChanged;
        }

        _observedRow = newValue;
        if (_observedRow is not null)
        {
            _observedRow.PropertyChanged += OnObservedRowPropertyChanged;
        }
    }

    private void OnObservedRowPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Row refreshes copy their publisher, so a changed inactive flag republishes
        // the Publisher; forwarding that re-raises the button-state dependents.
        if (e.PropertyName is nameof(PublisherListRow.Publisher) or null)
        {
            RaiseSelectionInactivityChanged();
        }
    }

    private void RaiseSelectionInactivityChanged()
    {
        OnPropertyChanged(nameof(IsSelectedInactive));
        OnPropertyChanged(nameof(IsSelectedInactiveCandidate));
        OnPropertyChanged(nameof(SelectedInactiveStreak));
        OnPropertyChanged(nameof(InactiveCandidateMessage));
        OnPropertyChanged(nameof(IsSelectedPioneer));
        OnPropertyChanged(nameof(ProfileEditSectionLabel));
        OnPropertyChanged(nameof(PioneerPeriodLabel));
        OnPropertyChanged(nameof(PioneerPeriodWindowHint));
        OnPropertyChanged(nameof(ServiceStartLabel));
        MoveSelectedToInactiveCommand.NotifyCanExecuteChanged();
        AddSelectedToGroupCommand.NotifyCanExecuteChanged();
    }

    private bool HasSelection() => SelectedRow is not null;

    /// <summary>
    /// The congregation's service groups, ascending, for the group chooser.
    /// Recomputed from the current publisher snapshot on every call.
    /// </summary>
    public IReadOnlyList<string> AvailableServiceGroups() => _allPublishers
        .Where(p => p.ActiveGroupNumber is not null)
        .Select(p => p.ActiveGroupNumber!.Value)
        .Distinct()
        .OrderBy(n => n)
        .Select(ServiceGroupNaming.Label)
        .ToList();

    [RelayCommand]
    private void ImportFromS21() => ImportFromS21Requested?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// All persisted publishers (deleted ones included) keyed by Key, for the
    /// S-21 importer's duplicate decisions. Synchronous: the few dozen small
    /// files load faster than a dialog round-trip, and we're already on the UI
    /// thread inside the import flow.
    /// </summary>
    private IReadOnlyDictionary<string, ExistingPublisherSummary> BuildIdentitySnapshot()
    {
        LoadResult result = _repository.LoadAll(includeDeleted: true);
        // The indexer overwrites instead of throwing, so if two loaded publishers share a Key, the
        // last one wins.
        var map = new Dictionary<string, ExistingPublisherSummary>(result.Publishers.Length, StringComparer.Ordinal);
        foreach (Publisher publisher in result.Publishers)
        {
            map[publisher.Key] = new ExistingPublisherSummary(publisher.Key, publisher.DisplayName, publisher.IsDeleted);
        }

        return map;
    }

    // Empty/whitespace text is "cleared" (null).
    private static string? NormaliseRemarks(string? text) => string.IsNullOrWhiteSpace(text) ? null : text;

    /// <summary>
    /// Recomputes whether grouping is available (some loaded entry has a group
    /// number) and aligns <see cref="IsGrouped"/> with <see cref="_groupedPreference"/>
    /// within that constraint: unavailable forces the checkbox off (without losing the
    /// preference); available restores it. A change of the preference
    /// itself is never persisted from here.
    /// </summary>
    private void RefreshGroupingAvailability()
    {
        // An empty list gives false, which greys out the Group checkbox.
        bool canGroup = _allPublishers.Any(p => p.ActiveGroupNumber is not null);
        CanGroup = canGroup;
        bool desired = _groupedPreference && canGroup;
        if (IsGrouped != desired)
        {
            // Without the suppression, a forced-off IsGrouped would overwrite the stored
            // preference and persist false. The preference would then not come back when group
            // numbers return.
            _suppressGroupedPersist = true;
            try
            {
                IsGrouped = desired;
            }
            finally
            {
                _suppressGroupedPersist = false;
            }
        }
    }

    /// <summary>
    /// The key is taken before RebuildItems disposes the current rows.
    /// </summary>
    private void RebuildItems() => RebuildItems(SelectedRow?.Publisher.Key);

    /// <summary>
    /// Filters, orders and (optionally) groups the in-memory list into <see cref="Items"/>,
    /// selecting the row for <paramref name="keyToSelect"/> when it is still present.
    /// </summary>
    private void RebuildItems(string? keyToSelect)
    {
        IEnumerable<Publisher> filtered = ApplyFilters(_allPublishers);

        // Dispose the previous generation's row viewmodels before replacing them
        // with this generation.
        foreach (PublisherListRow previous in _ownedRows)
        {
            previous.Dispose();
        }

        _ownedRows = new List<PublisherListRow>();
        var items = new List<PublisherListItem>();
        if (IsGrouped)
        {
            // Numbered groups sort first by number, ascending; groups without a number
            // follow, and the Inactive group always comes last. Names sort within a group.
            foreach (IGrouping<string, Publisher> group in filtered
                         .GroupBy(p => p.GroupDisplayName)
                         .OrderBy(g => GroupSortKey(g.First())))
            {
                items.Add(new PublisherGroupHeader(group.Key, group.Key));
                foreach (Publisher publisher in group.OrderBy(p => p.DisplayName, NameCollation.Comparer))
                {
                    items.Add(CreateRow(publisher));
                }
            }
        }
        else
        {
            foreach (Publisher publisher in filtered.OrderBy(p => p.DisplayName, NameCollation.Comparer))
            {
                items.Add(CreateRow(publisher));
            }
        }

        Items = items;
        // Items is assigned first, so the lookup searches the new rows. A null key or a vanished
        // publisher clears the selection, which also ends edit mode.
        SelectedRow = FindRow(keyToSelect);
    }

    private PublisherListRow? FindRow(string? publisherKey) =>
        publisherKey is null
            ? null
            : Items.OfType<PublisherListRow>().FirstOrDefault(r => string.Equals(r.Publisher.Key, publisherKey, StringComparison.Ordinal));

    private IEnumerable<Publisher> ApplyFilters(IReadOnlyList<Publisher> source)
    {
        // The Deleted view shows only deleted entries; it does not add them to the normal list.
        IEnumerable<Publisher> working = ShowDeleted ? source.Where(p => p.IsDeleted) : source.Where(p => !p.IsDeleted);
        working = working.Where(p => !p.IsTransferred); // transferred publishers leave the catalogue

        string search = SearchText;
        if (!string.IsNullOrWhiteSpace(search))
        {
            string folded = DiacriticFolding.Fold(search);
            // Both sides are folded and compared ordinally, so matching depends entirely on
            // DiacriticFolding.Fold producing the same form for the query and the stored name.
            working = working.Where(p => p.FoldedDisplayName.Contains(folded, StringComparison.Ordinal));
        }

        // Per-year presence: a publisher without a card for the active
        // service year is hidden; Inactive and service-year-less entries always show.
        working = working.Where(IsVisibleForActiveYear);

        // The Deleted view ignores the category checkboxes; the published view applies them.
        return ShowDeleted ? working : working.Where(IsCategoryVisible);
    }

    /// <summary>
    /// True when the publisher should appear for the selected service year:
    /// Inactive entries and publishers with no service year are always visible; others
    /// need a card for the active year.
    /// </summary>
    private static bool IsVisibleForActiveYear(Publisher publisher)
        => publisher.IsInactive
           || publisher.ActiveServiceYear == 0
           || publisher.HasActiveYearCard;

    private bool IsCategoryVisible(Publisher publisher)
    {
        return CategoryOf(publisher) switch
        {
            ListCategory.Pioneer => ShowPioneers,
            ListCategory.Inactive => ShowInactive,
            _ => ShowPublishers,
        };
    }

    private static ListCategory CategoryOf(Publisher publisher)
    {
        if (publisher.IsInactive)
        {
            return ListCategory.Inactive;
        }

        // "Currently appointed" = any FT designation on the card (see
        // AppointmentClassifier.IsFullTime).
        return AppointmentClassifier.IsFullTime(publisher.Details.Appointments) ? ListCategory.Pioneer : ListCategory.Publisher;
    }

    private static (int Rank, int Number) GroupSortKey(Publisher representative)
    {
        if (representative.IsInactive)
        {
            return (2, 0);
        }

        // Tuples sort by rank, then number. For example, group 3 is (0,3), which comes before
        // group 10 at (0,10), then unnumbered groups at (1,0), then Inactive at (2,0).
        return representative.ActiveGroupNumber is { } number ? (0, number) : (1, 0);
    }

    /// <summary>
    /// Turns on the category filter checkbox needed for the publisher to
    /// appear in the list.
    /// </summary>
    private void EnsureCategoryVisible(Publisher publisher)
    {
        switch (CategoryOf(publisher))
        {
            // The guards assign only when the checkbox is off, so no redundant settings write or
            // rebuild happens.
            case ListCategory.Inactive when !ShowInactive:
                ShowInactive = true;
                break;
            case ListCategory.Pioneer when !ShowPioneers:
                ShowPioneers = true;
                break;
            case ListCategory.Publisher when !ShowPublishers:
                ShowPublishers = true;
                break;
        }
    }

    private PublisherListRow CreateRow(Publisher publisher)
    {
        // Goal settings snapshotted at row creation — a mid-session preference change
        // takes effect on the next load/rebuild.
        var goal = new PioneerGoalSettings(
            _settingsStore.Get(AppSettingKeys.PioneerAnnualGoal),
            _settingsStore.Get(AppSettingKeys.PioneerContinuationThreshold),
            _settingsStore.Get(AppSettingKeys.PioneerMonthlyReference));
        var row = new PublisherListRow(
            _repository,
            _statusReporter,
            publisher,
            OnRowPublisherReplaced,
            goal);
        _ownedRows.Add(row);
        return row;
    }

    /// <summary>
    /// A row reloaded its publisher from disk: keep the list's own copy current, so
    /// in-memory copies like <see cref="AllPublishers"/> never go stale.
    /// </summary>
    private void OnRowPublisherReplaced(Publisher refreshed)
    {
        // A Key that isn't in the loaded list is ignored. The list is only ever replaced in place,
        // never added to here.
        int index = _allPublishers.FindIndex(p => string.Equals(p.Key, refreshed.Key, StringComparison.Ordinal));
        if (index < 0)
        {
            return;
        }

        _allPublishers[index] = refreshed;

        // AllPublishers is computed, so the change must be announced for bindings to re-read it.
        OnPropertyChanged(nameof(AllPublishers));
    }

    private static string BuildStatusText(int count, ImmutableArray<PublisherLoadFailure> failures)
    {
        if (failures.Length == 0)
        {
            return string.Format(Strings.PublishersCountFormat, count);
        }

        // Only the first three sources are named. For example, 5 failures give "a; b; c" followed
        // by "...", with the count 5.
        string failed = string.Join("; ", failures.Take(3).Select(f => f.Source));
        string more = failures.Length > 3 ? "..." : "";
        return string.Format(Strings.PublishersCountWithErrorsFormat, count, failures.Length, failed, more);
    }

    /// <summary>
    /// Loads every publisher of the active year off the UI thread (the deleted ones too while
    /// <see cref="ShowDeleted"/> is on) and rebuilds the list, keeping the selected publisher.
    /// The first call takes over the load <see cref="BeginInitialLoad"/> started.
    /// </summary>
    [RelayCommand]
    private async Task LoadAsync()
    {
        bool includeDeleted = ShowDeleted;
        Task<LoadResult> load = _initialLoad is { } pending && pending.IncludeDeleted == includeDeleted
            ? pending.Task
            : Task.Run(() => _repository.LoadAll(includeDeleted));
        _initialLoad = null;
        string? keyToSelect = SelectedRow?.Publisher.Key;
        IsBusy = true;
        try
        {
            LoadResult result = await load;
            _allPublishers.Clear();
            _allPublishers.AddRange(result.Publishers);
            RefreshGroupingAvailability();
            RebuildItems(keyToSelect);
            StatusText = BuildStatusText(Items.OfType<PublisherListRow>().Count(), result.Failures);
            OnPropertyChanged(nameof(AllPublishers));
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>Reads one publisher again and refreshes its row in place.</summary>
    private async Task ReloadSelectedAsync(string publisherKey)
    {
        Publisher refreshed;
        try
        {
            refreshed = await Task.Run(() => _repository.Reload(publisherKey));
        }
        catch (Exception ex)
        {
            _statusReporter.Report(StatusSeverity.Error, ex.Message);
            return;
        }

        PublisherListRow? row = FindRow(publisherKey);
        if (row is null)
        {
            OnRowPublisherReplaced(refreshed);
            return;
        }

        row.ReplacePublisher(refreshed, justSavedMonth: null);
        RaiseSelectionInactivityChanged();
    }

    /// <summary>
    /// Writes the remarks card's drafts (annual remark, pioneer period or service start) and
    /// leaves edit mode.
    /// </summary>
    [RelayCommand]
    private async Task SaveRemarksAsync()
    {
        if (SelectedRow is not { } row)
        {
            return;
        }

        Publisher publisher = row.Publisher;
        int year = publisher.ActiveServiceYear;
        string? remarks = NormaliseRemarks(RemarksDraft);
        bool pioneer = IsSelectedPioneer;
        int? start = PeriodStartDraft?.Ordinal;
        int? end = PeriodEndDraft?.Ordinal;
        int? serviceStart = ServiceStartDraft?.Ordinal;
        PublisherDetails details = publisher.Details;
        try
        {
            await Task.Run(() =>
            {
                _repository.SavePersonalInfo(publisher.Key, new PersonalInfoEditData(
                    year, details.PersonName, details.DateOfBirth, details.DateOfBaptism,
                    details.Gender, details.Hope, details.Appointments, remarks!));
                if (pioneer)
                {
                    _repository.SavePioneerPeriod(publisher.Key, year, start, end);
                }
                else
                {
                    _repository.SaveServiceStartMonth(publisher.Key, year, serviceStart);
                }
            });
        }
        catch (Exception ex)
        {
            _statusReporter.Report(StatusSeverity.Error, ex.Message);
            return;
        }

        RemarksEditing = false;
        await ReloadSelectedAsync(publisher.Key);
    }

    /// <summary>
    /// Adds a publisher through the add dialog, or opens the existing record the dialog
    /// recognised, and selects it in the list.
    /// </summary>
    [RelayCommand]
    private async Task AddPublisherAsync()
    {
        int year = ActiveYear;
        AddPublisherDialogResult? result = await _dialogService.ShowAddPublisherAsync(
            new AddPublisherDialogContext(year, AvailableServiceGroups(), BuildIdentitySnapshot()));
        string key;
        switch (result)
        {
            case AddPublisherDialogResult.OpenExisting existing:
                key = existing.Key;
                break;
            case AddPublisherDialogResult.Submitted { Data: var data }:
                string groupPath = data.GroupPath ?? "";
                var request = new AddPublisherRequest(
                    year,
                    data.PersonName,
                    data.DateOfBirth,
                    data.DateOfBaptism ?? "",
                    data.Gender,
                    data.Hope,
                    data.Appointments,
                    ServiceGroupNaming.TryParseNumber(groupPath, out int number) ? number : null,
                    InactiveGroupClassifier.IsInactive(groupPath),
                    data.Address,
                    data.Phone);
                try
                {
                    key = (await Task.Run(() => _editService.AddPublisher(request))).PublisherKey;
                }
                catch (Exception ex)
                {
                    _statusReporter.Report(StatusSeverity.Error, ex.Message);
                    return;
                }

                break;
            default:
                return;
        }

        await LoadCommand.ExecuteAsync(null);
        TrySelectByKey(key);
    }

    private bool CanMoveSelectedToInactive() => SelectedRow is not null && !IsSelectedInactive;

    /// <summary>Moves the selected publisher to the Inactive group after a confirmation.</summary>
    [RelayCommand(CanExecute = nameof(CanMoveSelectedToInactive))]
    private async Task MoveSelectedToInactiveAsync()
    {
        if (SelectedRow?.Publisher is not { } publisher
            || !await _dialogService.ShowConfirmAsync(Strings.Inactive, InactiveCandidateMessage))
        {
            return;
        }

        await RunAndReloadAsync(publisher.Key, () => _editService.MoveToInactive(publisher.Key));
    }

    /// <summary>Brings the selected inactive publisher back into the group the user picks.</summary>
    [RelayCommand(CanExecute = nameof(IsSelectedInactive))]
    private async Task AddSelectedToGroupAsync()
    {
        if (SelectedRow?.Publisher is not { } publisher)
        {
            return;
        }

        string? label = await _dialogService.ShowGroupPickerAsync(
            Strings.AddToGroup, publisher.DisplayName, AvailableServiceGroups());
        if (label is null)
        {
            return;
        }

        int? group = ServiceGroupNaming.TryParseNumber(label, out int number) ? number : null;
        int year = ActiveYear;
        await RunAndReloadAsync(publisher.Key, () => _editService.ReactivatePublisher(publisher.Key, group, year));
    }

    /// <summary>Saves the selected publisher's S-21 card of the active year as a PDF file.</summary>
    [RelayCommand(CanExecute = nameof(HasSelection))]
    private async Task ExportSelectedS21Async()
    {
        if (SelectedRow?.Publisher is not { } publisher)
        {
            return;
        }

        string? path = await _dialogService.SaveFileAsync(Strings.ExportS21, publisher.DisplayName + ".pdf", ".pdf", "PDF");
        if (path is null)
        {
            return;
        }

        try
        {
            await _exportService.ExportPublisherAsync(publisher.Key, ActiveYear, path);
            _statusReporter.Report(StatusSeverity.Success, Strings.S21ExportSuccess);
        }
        catch (Exception ex)
        {
            await _dialogService.ShowErrorAsync(Strings.S21ExportFailureTitle, ex.Message);
        }
    }

    /// <summary>Runs a life-cycle change off the UI thread, then reloads the list keeping the publisher selected.</summary>
    private async Task RunAndReloadAsync(string publisherKey, Action change)
    {
        try
        {
            await Task.Run(change);
        }
        catch (Exception ex)
        {
            _statusReporter.Report(StatusSeverity.Error, ex.Message);
            return;
        }

        await LoadCommand.ExecuteAsync(null);
        TrySelectByKey(publisherKey);
    }

    private enum ListCategory
    {
        Publisher = 0,
        Pioneer = 1,
        Inactive = 2,
    }
}
