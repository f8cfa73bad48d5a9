/*
 * Backs the inactive publisher list. Reload loads every publisher, passes them with today's date
 * and the threshold setting to the list service, and keeps the result in _all. It runs at
 * construction and on every active-year change. Apply is the only place that sets Items: it
 * filters _all by folded search text and sorts by the chosen column, so searching or sorting never
 * reloads. AddToGroupAsync picks a group in a dialog, finds the publisher in that year's group
 * snapshot, assigns it and reloads. Failures go to the status reporter instead of being thrown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Reports.Inactive.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Reports.Inactive.Application;

/// <summary>
/// The inactive publisher list: searchable, sortable by name or last service year; a row opens
/// the service report, and an inactive publisher can be put in a group's care.
/// </summary>
public sealed partial class InactivePublisherListViewModel : ObservableObject
{
    private const string NameColumn = "Name";
    private const string YearColumn = "Year";

    private readonly IPublisherRepository _repository;
    private readonly IInactivePublisherListService _service;
    private readonly IGroupManagementService _groups;
    private readonly IActiveServiceYearProvider _activeYear;
    private readonly ISettingsStore _settings;
    private readonly IKartotekaNavigator _navigator;
    private readonly IDialogService _dialogs;
    private readonly IStatusReporter _status;
    /// <summary>
    /// Starts sorted by name; SortBy toggles the column or direction.
    /// </summary>
    private readonly ListSortState _sort = new(NameColumn);
    /// <summary>
    /// The full, unfiltered service result; Items is a filtered and sorted view of it.
    /// </summary>
    private IReadOnlyList<InactivePublisherListItem> _all = [];

    public InactivePublisherListViewModel(
        IPublisherRepository repository,
        IInactivePublisherListService service,
        IGroupManagementService groups,
        IActiveServiceYearProvider activeYear,
        ISettingsStore settings,
        IKartotekaNavigator navigator,
        IDialogService dialogs,
        IStatusReporter status)
    {
        _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        _service = service ?? throw new ArgumentNullException(nameof(service));
        _groups = groups ?? throw new ArgumentNullException(nameof(groups));
        _activeYear = activeYear ?? throw new ArgumentNullException(nameof(activeYear));
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        _navigator = navigator ?? throw new ArgumentNullException(nameof(navigator));
        _dialogs = dialogs ?? throw new ArgumentNullException(nameof(dialogs));
        _status = status ?? throw new ArgumentNullException(nameof(status));
        // The handler is attached before the first load, so every later year change rebuilds the
        // list.
        _activeYear.ActiveYearChanged += (_, _) => Reload();
        Reload();
    }

    [ObservableProperty]
    public partial IReadOnlyList<InactivePublisherListItem> Items { get; private set; } = [];

    [ObservableProperty]
    public partial string SearchText { get; set; } = "";

    [ObservableProperty]
    public partial bool IsBusy { get; private set; }

    public AppIcon NameIcon => _sort.IconFor(NameColumn);

    public AppIcon YearIcon => _sort.IconFor(YearColumn);

    public void Reload()
    {
        IsBusy = true;
        // If Build or LoadAll throws, _all keeps the previous list and the error is only reported;
        // finally still clears IsBusy.
        try
        {
            _all = _service.Build(
                _repository.LoadAll().Publishers,
                DateTime.Today,
                _settings.Get(AppSettingKeys.InactivePublisherThreshold));
            Apply();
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

    partial void OnSearchTextChanged(string value) => Apply();

    private void Apply()
    {
        // Both the needle and the names are folded the same way and compared ordinally. An empty
        // search matches every row, and null is treated as empty.
        var needle = DiacriticFolding.Fold(SearchText ?? "");
        var comparer = NameCollation.Comparer;
        // The year column is sorted as text, using the same name comparer.
        Func<InactivePublisherListItem, string> key = _sort.ActiveColumn == YearColumn ? i => i.LastServiceYear : i => i.DisplayName;
        var visible = _all.Where(i => DiacriticFolding.Fold(i.DisplayName).Contains(needle, StringComparison.Ordinal));
        // Ties are always broken by name in ascending order, even when the main sort is
        // descending.
        Items = (_sort.Direction == SortDirection.Ascending ? visible.OrderBy(key, comparer) : visible.OrderByDescending(key, comparer))
            .ThenBy(i => i.DisplayName, comparer)
            .ToList();
    }

    [RelayCommand]
    private void SortBy(string column)
    {
        _sort.Toggle(column);
        Apply();
        // The icons are computed properties, so their change notifications are raised by hand
        // after the toggle.
        OnPropertyChanged(nameof(NameIcon));
        OnPropertyChanged(nameof(YearIcon));
    }

    [RelayCommand]
    private void OpenRow(InactivePublisherListItem? item)
    {
        // A row without a key does nothing.
        if (item is not null && !string.IsNullOrEmpty(item.PublisherKey))
        {
            _navigator.OpenServiceReportFor(item.PublisherKey);
        }
    }

    /// <summary>Puts the inactive publisher in the care of a group of the active year.</summary>
    [RelayCommand]
    private async Task AddToGroupAsync(InactivePublisherListItem? item)
    {
        int year = _activeYear.ActiveYear;
        // A year of zero or less means there is no active year, so the command returns silently.
        if (item is null || year <= 0)
        {
            return;
        }

        try
        {
            var snapshot = _groups.ListGroups(year);
            var label = await _dialogs.ShowGroupPickerAsync(
                "Dodaj do grupy", item.DisplayName, snapshot.Groups.Select(g => g.Label).ToList());
            // A cancelled dialog or an unknown label leaves everything unchanged. Groups are
            // matched by label, so with duplicate labels the first one wins.
            if (snapshot.Groups.FirstOrDefault(g => g.Label == label) is not { } group)
            {
                return;
            }

            // The publisher is looked up among unassigned inactive publishers, every group's
            // inactive and regular members, and ungrouped publishers. If it is missing, the
            // exception lands in the catch and is reported.
            var member = snapshot.UnassignedInactive
                .Concat(snapshot.Groups.SelectMany(g => g.InactiveMembers.Concat(g.Members)))
                .Concat(snapshot.Ungrouped)
                .FirstOrDefault(m => m.Key == item.PublisherKey)
                ?? throw new InvalidOperationException($"Brak {item.DisplayName} w roku służbowym {year}.");
            _groups.AssignInactiveToGroup(year, member.PublisherId, group.Id);
            Reload();
        }
        catch (Exception ex)
        {
            _status.Report(StatusSeverity.Error, ex.Message);
        }
    }
}
