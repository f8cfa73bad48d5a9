using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;

/// <summary>
/// Backing model for the pioneer review panel: a filterable table of active pioneers with
/// their cumulative service hours, last pioneer report, and a rule-based continuation
/// recommendation. The per-pioneer metric breakdown lives in the expandable row
/// (<see cref="PioneerAnalysisRowViewModel"/>).
/// </summary>
public sealed partial class PioneerAnalysisViewModel : ObservableObject
{
    private readonly IPioneerAnalysisService _service;
    private readonly IActiveServiceYearProvider _activeYear;
    private readonly IKartotekaNavigator _navigator;
    private readonly IStatusReporter _status;
    private readonly ISettingsStore _settings;
    private bool _suppressPagingPersist;
    private bool _suppressMonthRebuild;
    private bool _initialized;
    private int _defaultMonthOrdinal;

    // Column keys for the header sort.
    internal const string NameColumn = "Name";
    internal const string GroupColumn = "Group";
    internal const string HoursColumn = "Hours";
    internal const string MetricColumn = "Metric";
    internal const string StatusColumn = "Status";

    private readonly ListSortState _sort = new(NameColumn);

    /// <param name="service">Owns the database read; its snapshot is the per-refresh input.</param>
    /// <param name="activeYear">The active service year — rows are year-scoped and
    /// refresh on a year switch.</param>
    /// <param name="navigator">Opens a pioneer's record (<see cref="IKartotekaNavigator"/> seam).</param>
    /// <param name="status">Surfaces a DB error without crashing the VM.</param>
    /// <param name="settings">Backs the user-visible Paging/PageSize toggle (persisted).</param>
    public PioneerAnalysisViewModel(
        IPioneerAnalysisService service,
        IActiveServiceYearProvider activeYear,
        IKartotekaNavigator navigator,
        IStatusReporter status,
        ISettingsStore settings)
    {
        ArgumentNullException.ThrowIfNull(service);
        ArgumentNullException.ThrowIfNull(activeYear);
        ArgumentNullException.ThrowIfNull(navigator);
        ArgumentNullException.ThrowIfNull(status);
        ArgumentNullException.ThrowIfNull(settings);
        _service = service;
        _activeYear = activeYear;
        _navigator = navigator;
        _status = status;
        _settings = settings;

        // Initial paging from settings — suppressed so opening the reports surface doesn't
        // rewrite the persisted setting.
        bool pagingEnabled = _settings.Get<bool>(AppSettingKeys.PioneerAnalysisPagingEnabled);
        // A stored page size of zero or less is raised to 1, so the pager never gets an empty page
        // size.
        int pageSize = Math.Max(1, _settings.Get<int>(AppSettingKeys.PioneerAnalysisPageSize));
        Paged = new Shared.PagedView<PioneerAnalysisRowViewModel>(Array.Empty<PioneerAnalysisRowViewModel>(), pagingEnabled, pageSize);
        // PagingEnabled and PageSize are assigned after Paged exists because their change handlers
        // call Paged.SetPaging; the suppress flag keeps those assignments from writing the same
        // values back to settings.
        _suppressPagingPersist = true;
        PagingEnabled = pagingEnabled;
        PageSize = pageSize;
        _suppressPagingPersist = false;
        ShowEnded = _settings.Get<bool>(AppSettingKeys.PioneerAnalysisShowEnded);

        // Month selector: ordinals 0 (September) … 11 (August) of the active service year,
        // landing on the default month on a fresh open.
        ResetMonthToDefault();
        _activeYear.ActiveYearChanged += (_, _) =>
        {
            // Order matters: the month snaps to the new year's default first, then Recompute reads
            // rows for that month.
            ResetMonthToDefault();
            Recompute();
        };

        // Set only after paging, ShowEnded and the month are seeded, so their change handlers
        // neither persist nor recompute during construction; the single Recompute below does the
        // first build.
        _initialized = true;
        Recompute();
    }

    public System.Collections.ObjectModel.ObservableCollection<PioneerAnalysisRowViewModel> Rows { get; } = new();

    public Shared.PagedView<PioneerAnalysisRowViewModel> Paged { get; }

    [ObservableProperty]
    public partial string StatusText { get; private set; } = string.Empty;

    [ObservableProperty]
    public partial int RegularCount { get; private set; }

    [ObservableProperty]
    public partial int FlaggedCount { get; private set; }

    /// <summary>Selected month as a service-year ordinal 0 (September) … 11 (August);
    /// drives every pioneer's metrics and recommendation.</summary>
    [ObservableProperty]
    private int _selectedMonthOrdinal;

    public bool HasRows => Rows.Count > 0;

    /// <summary><c>Month Year</c> of the selected ordinal (e.g. "September 2025").</summary>
    public string SelectedMonthDisplay =>
        PioneerPeriodFormatting.MonthYearLabel(SelectedMonthOrdinal, _activeYear.ActiveYear);

    /// <summary>
    /// Together with CanGoNextMonth this bounds the selector to ordinals 0–11; the commands check
    /// these before stepping.
    /// </summary>
    public bool CanGoPreviousMonth => SelectedMonthOrdinal > 0;

    public bool CanGoNextMonth => SelectedMonthOrdinal < 11;

    /// <summary>True when the selection sits after the default month, so the metrics
    /// shown are an estimate.</summary>
    public bool IsForwardLooking => SelectedMonthOrdinal > _defaultMonthOrdinal;

    /// <summary>Plain-text line under the month selector: service-year window in effect,
    /// target/threshold, and the reference hours the forward-looking estimate uses.</summary>
    public string WindowHint
    {
        get
        {
            PioneerGoalSettings goals = Goals;
            int year = _activeYear.ActiveYear;
            // An em dash replaces the date range when no service year is active.
            string range = year <= 0
                ? "—"
                : $"{PioneerPeriodFormatting.MonthYearLabel(0, year)} – {SelectedMonthDisplay}";
            // Numbers use the invariant culture so the hint shows the same digits regardless of UI
            // culture.
            return string.Format(
                Strings.PioneerAnalysisWindowHint,
                goals.AnnualGoal.ToString(CultureInfo.InvariantCulture),
                goals.ContinuationThreshold.ToString(CultureInfo.InvariantCulture),
                goals.MonthlyReference.ToString(CultureInfo.InvariantCulture),
                range);
        }
    }

    /// <summary>Target/threshold/reference hours from the app-settings store, read per refresh.</summary>
    private PioneerGoalSettings Goals => new(
        _settings.Get<int>(AppSettingKeys.PioneerAnnualGoal),
        _settings.Get<int>(AppSettingKeys.PioneerContinuationThreshold),
        _settings.Get<int>(AppSettingKeys.PioneerMonthlyReference));

    [ObservableProperty]
    private bool _pagingEnabled;

    [ObservableProperty]
    private int _pageSize;

    /// <summary>Pioneers that ended before review stay off the list unless this is on;
    /// their rows are labelled via <see cref="PioneerAnalysisRow.EndedBeforeReview"/>.</summary>
    [ObservableProperty]
    private bool _showEnded;

    /// <summary>How many pioneers in the snapshot ended before review.</summary>
    [ObservableProperty]
    public partial int EndedCount { get; private set; }

    /// <summary>
    /// The count appears in the label only when at least one pioneer ended before review.
    /// </summary>
    public string ShowEndedLabel => EndedCount > 0
        ? string.Format(Strings.PioneerAnalysisShowEndedFormat,
            EndedCount.ToString(CultureInfo.InvariantCulture))
        : Strings.PioneerAnalysisShowEnded;

    /// <summary>Opens the service report of the given pioneer.</summary>
    [RelayCommand]
    private void OpenRow(PioneerAnalysisRowViewModel? row)
    {
        // Rows without a key cannot be opened and are ignored silently.
        if (row is null || string.IsNullOrEmpty(row.Key))
        {
            return;
        }
        _navigator.OpenServiceReportFor(row.Key);
    }

    /// <summary>Step the month selector one month back — recomputes the rows.</summary>
    [RelayCommand]
    private void PreviousMonth()
    {
        if (CanGoPreviousMonth)
        {
            SelectedMonthOrdinal--;
        }
    }

    /// <summary>Step the month selector one month forward (capped at August).</summary>
    [RelayCommand]
    private void NextMonth()
    {
        if (CanGoNextMonth)
        {
            SelectedMonthOrdinal++;
        }
    }

    public AppIcon NameSortIcon => _sort.IconFor(NameColumn);
    public AppIcon GroupSortIcon => _sort.IconFor(GroupColumn);
    public AppIcon HoursSortIcon => _sort.IconFor(HoursColumn);
    public AppIcon MetricSortIcon => _sort.IconFor(MetricColumn);
    public AppIcon StatusSortIcon => _sort.IconFor(StatusColumn);

    [RelayCommand]
    private void Sort(string column)
    {
        _sort.Toggle(column);
        // Re-sorts the current rows; nothing re-reads the database.
        IReadOnlyList<PioneerAnalysisRowViewModel> sorted = ApplySort(Rows.ToArray(), _sort);
        Rows.Clear();
        foreach (PioneerAnalysisRowViewModel row in sorted)
        {
            Rows.Add(row);
        }
        // Paged gets its own array copy of Rows, so it must be reset after every change to Rows.
        Paged.SetSource(Rows.ToArray());
        RaiseSortIcons();
    }

    /// <summary>
    /// Pulls a fresh snapshot per refresh (startup, active-year switch, month selector,
    /// Show ended).
    /// </summary>
    public void Recompute()
    {
        // Expanded breakdowns survive the rebuild, keyed by publisher id.
        HashSet<int> expandedIds = Rows.Where(r => r.IsExpanded).Select(r => r.PublisherId).ToHashSet();

        Rows.Clear();
        int year = _activeYear.ActiveYear;
        // Without an active year the table is emptied and counts reset instead of querying the
        // service.
        if (year <= 0)
        {
            RegularCount = 0;
            FlaggedCount = 0;
            EndedCount = 0;
            StatusText = Strings.NoServiceYear;
            Paged.SetSource(Array.Empty<PioneerAnalysisRowViewModel>());
            OnPropertyChanged(nameof(HasRows));
            return;
        }

        try
        {
            // The snapshot always includes ended pioneers so EndedCount can be shown on the toggle
            // label even while they are hidden.
            PioneerAnalysisSnapshot snapshot = _service.Build(year, SelectedMonthOrdinal, true);
            EndedCount = snapshot.Rows.Count(r => r.EndedBeforeReview);
            PioneerGoalSettings goals = Goals;
            // Estimate cue: the selected month lies after the default month.
            bool forward = IsForwardLooking;
            // Ended pioneers stay off the list unless the user opts in.
            IEnumerable<PioneerAnalysisRow> visible = ShowEnded
                ? snapshot.Rows
                : snapshot.Rows.Where(r => !r.EndedBeforeReview);
            List<PioneerAnalysisRowViewModel> rows = visible
                .Select(r => new PioneerAnalysisRowViewModel(
                    r, forward, year, _service, _navigator, _status, Recompute, goals))
                .ToList();
            foreach (PioneerAnalysisRowViewModel row in rows)
            {
                if (expandedIds.Contains(row.PublisherId))
                {
                    row.IsExpanded = true;
                }
            }

            // Active header sort survives the rebuild.
            foreach (PioneerAnalysisRowViewModel row in ApplySort(rows, _sort))
            {
                Rows.Add(row);
            }
            Paged.SetSource(Rows.ToArray());

            // Counts reflect the visible rows, so with Show ended off, ended pioneers are excluded
            // from both RegularCount and FlaggedCount.
            RegularCount = rows.Count;
            FlaggedCount = rows.Count(r => r.IsFlaggedRow);
            StatusText = string.Format(Strings.PioneerAnalysisStatusFormat, RegularCount, FlaggedCount);
        }
        catch (Exception ex)
        {
            // On failure Rows stays cleared and Paged keeps its previous source; the counts and
            // StatusText keep their last values.
            _status.Report(StatusSeverity.Error,
                string.Format(Strings.PioneerAnalysisLoadErrorFormat, ex.Message));
        }

        OnPropertyChanged(nameof(HasRows));
        RaiseSortIcons();
    }

    private List<PioneerAnalysisRowViewModel> ApplySort(IReadOnlyList<PioneerAnalysisRowViewModel> rows, ListSortState sort)
    {
        StringComparer c = NameCollation.Comparer;
        bool asc = sort.Direction == SortDirection.Ascending;

        IOrderedEnumerable<PioneerAnalysisRowViewModel> ordered = sort.ActiveColumn switch
        {
            GroupColumn => OrderNum(rows, GroupNumber, asc),
            HoursColumn => OrderNum(rows, r => r.ServiceHoursYtd, asc),
            MetricColumn => OrderNumD(rows, r => r.MetricSortValue, asc),
            StatusColumn => OrderStr(rows, r => r.StatusLabel, asc, c),
            _ => OrderStr(rows, r => r.DisplayName, asc, c),   // Name, unknown
        };
        // Name tiebreak under the same collation as the name column.
        return ordered.ThenBy(r => r.DisplayName, c).ToList();
    }

    /// <summary>Group number for sorting; labels without a number sort last.</summary>
    private static int GroupNumber(PioneerAnalysisRowViewModel r)
        => ServiceGroupNaming.TryParseNumber(r.GroupLabel, out int value) ? value : int.MaxValue;

    // Ascending/descending ordering by one key; the name tiebreak is added in ApplySort.
    private static IOrderedEnumerable<PioneerAnalysisRowViewModel> OrderNum(IReadOnlyList<PioneerAnalysisRowViewModel> rows, Func<PioneerAnalysisRowViewModel, int> key, bool asc)
        => asc ? rows.OrderBy(key) : rows.OrderByDescending(key);
    private static IOrderedEnumerable<PioneerAnalysisRowViewModel> OrderNumD(IReadOnlyList<PioneerAnalysisRowViewModel> rows, Func<PioneerAnalysisRowViewModel, double> key, bool asc)
        => asc ? rows.OrderBy(key) : rows.OrderByDescending(key);
    private static IOrderedEnumerable<PioneerAnalysisRowViewModel> OrderStr(IReadOnlyList<PioneerAnalysisRowViewModel> rows, Func<PioneerAnalysisRowViewModel, string> key, bool asc, StringComparer comparer)
        => asc ? rows.OrderBy(key, comparer) : rows.OrderByDescending(key, comparer);

    private void RaiseSortIcons()
    {
        OnPropertyChanged(nameof(NameSortIcon));
        OnPropertyChanged(nameof(GroupSortIcon));
        OnPropertyChanged(nameof(HoursSortIcon));
        OnPropertyChanged(nameof(MetricSortIcon));
        OnPropertyChanged(nameof(StatusSortIcon));
    }

    /// <summary>
    /// Selector snap: the last reported month of the active year when there is one, else
    /// the month to fill (<see cref="DefaultOrdinal"/>). Runs on VM load and on an
    /// active-year switch.
    /// </summary>
    private void ResetMonthToDefault()
    {
        int year = _activeYear.ActiveYear;
        // With no active year the service is not asked and the snap falls back to the today-based
        // rule.
        int? lastReported = year <= 0 ? null : SafeLastReportedMonth(year);
        _defaultMonthOrdinal = DefaultOrdinal(year, lastReported, System.DateTime.Today);

        _suppressMonthRebuild = true;
        SelectedMonthOrdinal = _defaultMonthOrdinal;
        _suppressMonthRebuild = false;
        RaiseMonthDependents();
    }

    /// <summary>The saved-state read can fail independently of the aggregation (locked DB):
    /// report it on the VM's normal path and fall back to the today-based snap.</summary>
    private int? SafeLastReportedMonth(int year)
    {
        try
        {
            return _service.LastReportedMonth(year);
        }
        catch (Exception ex)
        {
            _status.Report(StatusSeverity.Error,
                string.Format(Strings.PioneerAnalysisLoadErrorFormat, ex.Message));
            return null;
        }
    }

    /// <summary>
    /// Pure month-to-fill snap: the last reported month when any exists, else the
    /// previous calendar month when it falls in the active service year, else the
    /// year's last month once the year is over or its first month before it starts.
    /// </summary>
    internal static int DefaultOrdinal(int activeYear, int? lastReported, System.DateTime today)
    {
        if (lastReported is int saved)
        {
            // Clamped so an out-of-range saved month still lands on a valid ordinal 0–11.
            return Math.Clamp(saved, 0, 11);
        }
        if (activeYear <= 0)
        {
            return 0;
        }
        // The month before today decides the snap, e.g. today in March 2025 with active year 2025
        // gives February if OrdinalFor maps it into that year.
        if (ServiceMonthCalendar.OrdinalFor(today.AddMonths(-1), activeYear) is int previous)
        {
            return previous;
        }
        // Previous month outside the year: past its end → August, before its start → September.
        bool firstHalf = today.Year > activeYear || (today.Year == activeYear && today.Month >= 9);
        return firstHalf ? 11 : 0;
    }

    private void RaiseMonthDependents()
    {
        OnPropertyChanged(nameof(SelectedMonthDisplay));
        OnPropertyChanged(nameof(CanGoPreviousMonth));
        OnPropertyChanged(nameof(CanGoNextMonth));
        OnPropertyChanged(nameof(IsForwardLooking));
        OnPropertyChanged(nameof(WindowHint));
    }

    partial void OnSelectedMonthOrdinalChanged(int value)
    {
        RaiseMonthDependents();
        // Default-month snaps and construction don't recompute here; user changes do.
        if (_initialized && !_suppressMonthRebuild)
        {
            Recompute();
        }
    }

    partial void OnPagingEnabledChanged(bool value)
    {
        if (!_suppressPagingPersist)
        {
            _settings.Set(AppSettingKeys.PioneerAnalysisPagingEnabled, value);
        }
        // Null-conditional because the source generator may call this before Paged is assigned.
        Paged?.SetPaging(PagingEnabled, PageSize);
    }

    partial void OnPageSizeChanged(int value)
    {
        if (value < 1)
        {
            // Reassigning re-enters this handler with 1, which persists and applies the corrected
            // size; returning here avoids persisting or applying the invalid value.
            PageSize = 1;
            return;
        }
        if (!_suppressPagingPersist)
        {
            _settings.Set(AppSettingKeys.PioneerAnalysisPageSize, value);
        }
        Paged?.SetPaging(PagingEnabled, PageSize);
    }

    partial void OnShowEndedChanged(bool value)
    {
        // ShowEnded is first assigned in the constructor before _initialized is set, so the loaded
        // value is neither written back nor used for an early rebuild.
        if (!_initialized)
        {
            return;
        }
        _settings.Set(AppSettingKeys.PioneerAnalysisShowEnded, value);
        Recompute();
    }

    /// <summary>
    /// ShowEndedLabel depends on EndedCount but is computed, so it needs its own notification.
    /// </summary>
    partial void OnEndedCountChanged(int value) => OnPropertyChanged(nameof(ShowEndedLabel));
}
