/*
 * Shows a chosen month's pioneers in two lists, the auxiliary pioneers and all other categories,
 * filtered by a diacritic-insensitive search and sorted per list by name or group. Reload reads
 * every publisher from the repository, recomputes the available months and keeps or replaces the
 * selected month. A change of month then rebuilds the rows through the pioneer list service, while
 * a search or sort change only refilters the cached rows. Adding or removing auxiliary pioneers
 * writes through the repository and reloads everything, a change of the active service year also
 * reloads, and failures go to the status reporter instead of escaping.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Reports.Pioneers.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Reports.Pioneers.Application;

/// <summary>
/// The pioneer list of a month: the full-time pioneers (regular, special, field missionaries) and
/// the month's auxiliary pioneers, searchable and sortable, with auxiliary pioneers added from
/// the month's candidates and removed again.
/// </summary>
public sealed partial class PioneerListViewModel : ObservableObject
{
    /// <summary>
    /// Column keys sent by the sort commands and stored in the sort states; Sort treats any column
    /// other than Group as Name.
    /// </summary>
    private const string NameColumn = "Name";
    private const string GroupColumn = "Group";

    private readonly IPublisherRepository _repository;
    private readonly IPioneerListService _service;
    private readonly IKartotekaNavigator _navigator;
    private readonly IDialogService _dialogs;
    private readonly IStatusReporter _status;
    /// <summary>
    /// Each list keeps its own sort state, and both start on the name column.
    /// </summary>
    private readonly ListSortState _regularSort = new(NameColumn);
    private readonly ListSortState _auxiliarySort = new(NameColumn);
    /// <summary>
    /// _publishers caches the last repository load and _items holds the selected month's built
    /// rows, unfiltered; ApplyFilter derives both visible lists from _items.
    /// </summary>
    private IReadOnlyList<Publisher> _publishers = [];
    private IReadOnlyList<PioneerListItem> _items = [];

    public PioneerListViewModel(
        IPublisherRepository repository,
        IPioneerListService service,
        IActiveServiceYearProvider activeYear,
        IKartotekaNavigator navigator,
        IDialogService dialogs,
        IStatusReporter status)
    {
        // activeYear is only used to subscribe to its change event, so it is checked but not
        // stored.
        ArgumentNullException.ThrowIfNull(activeYear);
        _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        _service = service ?? throw new ArgumentNullException(nameof(service));
        _navigator = navigator ?? throw new ArgumentNullException(nameof(navigator));
        _dialogs = dialogs ?? throw new ArgumentNullException(nameof(dialogs));
        _status = status ?? throw new ArgumentNullException(nameof(status));
        // The first Reload runs here, so the lists are filled as soon as the view model exists;
        // every later active-year change reloads from the repository again.
        activeYear.ActiveYearChanged += (_, _) => Reload();
        Reload();
    }

    /// <summary>Months with records, most recent first.</summary>
    [ObservableProperty]
    public partial IReadOnlyList<ServiceMonthSelection> AvailableMonths { get; private set; } = [];

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(AddAuxiliaryPioneerCommand))]
    public partial ServiceMonthSelection? SelectedMonth { get; set; }

    [ObservableProperty]
    public partial IReadOnlyList<PioneerListItem> RegularPioneers { get; private set; } = [];

    [ObservableProperty]
    public partial IReadOnlyList<PioneerListItem> AuxiliaryPioneers { get; private set; } = [];

    [ObservableProperty]
    public partial string SearchText { get; set; } = "";

    [ObservableProperty]
    public partial string StatusText { get; private set; } = "";

    [ObservableProperty]
    public partial bool IsBusy { get; private set; }

    public AppIcon RegularNameSortIcon => _regularSort.IconFor(NameColumn);
    public AppIcon RegularGroupSortIcon => _regularSort.IconFor(GroupColumn);
    public AppIcon AuxiliaryNameSortIcon => _auxiliarySort.IconFor(NameColumn);
    public AppIcon AuxiliaryGroupSortIcon => _auxiliarySort.IconFor(GroupColumn);

    /// <summary>Reloads the publishers and lands on the default report month.</summary>
    public void Reload()
    {
        // IsBusy stays true for the whole load and is cleared in finally, even when loading fails.
        IsBusy = true;
        try
        {
            _publishers = _repository.LoadAll().Publishers;
            var previous = SelectedMonth;
            AvailableMonths = _service.GetAvailableMonths(_publishers);
            // Keeps the user's month when it still has records; otherwise falls back to the
            // default report month for today, for example after switching to a year that lacks the
            // previous month.
            var month = previous is { } p && AvailableMonths.Contains(p)
                ? p
                : ServiceMonthCalendar.DefaultReportMonth(AvailableMonths, DateTime.Today);
            // Assigning an equal month raises no change notification, so OnSelectedMonthChanged
            // would not run; rebuilding here makes the freshly loaded publishers show up anyway.
            // When the month differs, the assignment below triggers the rebuild instead.
            if (month == SelectedMonth)
            {
                Rebuild();
            }

            SelectedMonth = month;
        }
        catch (Exception ex)
        {
            _status.Report(StatusSeverity.Error, ex.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// CanAddAuxiliaryPioneer is computed, so its binding is refreshed here; the command's
    /// can-execute state is refreshed by the attribute on SelectedMonth.
    /// </summary>
    partial void OnSelectedMonthChanged(ServiceMonthSelection? value)
    {
        OnPropertyChanged(nameof(CanAddAuxiliaryPioneer));
        Rebuild();
    }

    partial void OnSearchTextChanged(string value) => ApplyFilter();

    private void Rebuild()
    {
        // Without a month there are no rows, and both lists end up empty.
        if (SelectedMonth is not { } month)
        {
            _items = [];
            ApplyFilter();
            return;
        }

        _items = _service.Build(_publishers, month, out var anomalies);
        // Each anomaly the service reports becomes one line of StatusText; a month without
        // anomalies clears it.
        StatusText = anomalies.Count == 0 ? "" : string.Join(Environment.NewLine, anomalies);
        ApplyFilter();
    }

    private void ApplyFilter()
    {
        // Both sides are folded, so a search typed without diacritics still matches names that
        // have them; an empty search folds to an empty needle, which every name contains.
        var needle = DiacriticFolding.Fold(SearchText ?? "");
        var visible = _items.Where(i => DiacriticFolding.Fold(i.DisplayName).Contains(needle, StringComparison.Ordinal)).ToList();
        // Everything that isn't Auxiliary goes to the first list, whatever its other category.
        RegularPioneers = Sort(visible.Where(i => i.Category != PioneerCategory.Auxiliary), _regularSort);
        AuxiliaryPioneers = Sort(visible.Where(i => i.Category == PioneerCategory.Auxiliary), _auxiliarySort);
    }

    private static List<PioneerListItem> Sort(IEnumerable<PioneerListItem> items, ListSortState sort)
    {
        var comparer = NameCollation.Comparer;
        // Any column other than GroupColumn sorts by display name.
        Func<PioneerListItem, string> key = sort.ActiveColumn == GroupColumn ? i => i.GroupLabel : i => i.DisplayName;
        var ordered = sort.Direction == SortDirection.Ascending
            ? items.OrderBy(key, comparer)
            : items.OrderByDescending(key, comparer);
        // Ties are broken by display name, always ascending: when sorting by group descending, two
        // pioneers of the same group still appear in name order.
        return ordered.ThenBy(i => i.DisplayName, comparer).ToList();
    }

    [RelayCommand]
    private void SortRegular(string column)
    {
        // Toggle changes the sort state, and ApplyFilter re-sorts from the cached rows; the icon
        // properties are computed, so their changes are raised by hand.
        _regularSort.Toggle(column);
        ApplyFilter();
        OnPropertyChanged(nameof(RegularNameSortIcon));
        OnPropertyChanged(nameof(RegularGroupSortIcon));
    }

    [RelayCommand]
    private void SortAuxiliary(string column)
    {
        _auxiliarySort.Toggle(column);
        ApplyFilter();
        OnPropertyChanged(nameof(AuxiliaryNameSortIcon));
        OnPropertyChanged(nameof(AuxiliaryGroupSortIcon));
    }

    [RelayCommand]
    private void OpenServiceReport(PioneerListItem? item)
    {
        // Rows without a publisher key can't be opened and are ignored.
        if (item is not null && !string.IsNullOrEmpty(item.PublisherKey))
        {
            _navigator.OpenServiceReportFor(item.PublisherKey);
        }
    }

    public bool CanAddAuxiliaryPioneer => SelectedMonth is not null;

    /// <summary>Marks the publishers picked from the month's candidates as auxiliary pioneers.</summary>
    [RelayCommand(CanExecute = nameof(CanAddAuxiliaryPioneer))]
    private async Task AddAuxiliaryPioneerAsync()
    {
        if (SelectedMonth is not { } month)
        {
            return;
        }

        // Candidates are mapped to picker items; the dialog is titled with the month's name from
        // ServiceMonthNames.Map and returns the picked publisher keys.
        var candidates = _service.GetAuxiliaryPioneerCandidates(_publishers, month)
            .Select(c => new PublisherPickerItem(c.PublisherKey, c.DisplayName, c.GroupLabel))
            .ToList();
        var keys = await _dialogs.ShowPublisherPickerAsync(ServiceMonthNames.Map[month.Month], candidates);
        // An empty result, such as from a cancelled dialog, writes nothing.
        if (keys.Count > 0)
        {
            // All picked publishers are set in one repository call for the selected service year
            // and month.
            Change(() => _repository.SetAuxiliaryPioneers(keys, month.ServiceYear, month.Month, true));
        }
    }

    [RelayCommand]
    private void RemoveAuxiliaryPioneer(PioneerListItem? item)
    {
        if (item is not null && SelectedMonth is { } month)
        {
            // Clears the auxiliary flag of just this publisher for the selected month.
            Change(() => _repository.SetAuxiliaryPioneer(item.PublisherKey, month.ServiceYear, month.Month, false));
        }
    }

    /// <summary>
    /// Runs a repository write and then reloads so the lists show the stored state; if the write
    /// throws, its message is reported and no reload happens. Reload reports its own errors.
    /// </summary>
    private void Change(Action change)
    {
        try
        {
            change();
            Reload();
        }
        catch (Exception ex)
        {
            _status.Report(StatusSeverity.Error, ex.Message);
        }
    }
}
