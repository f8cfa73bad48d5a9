using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupList;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;

public sealed partial class GroupManagementViewModel : ObservableObject
{
    private readonly IGroupManagementService _service;
    private readonly IActiveServiceYearProvider _activeYear;
    private readonly IStatusReporter _status;
    private readonly IDialogService _dialogs;
    private readonly ISettingsStore _settings;
    private readonly IKartotekaNavigator _navigator;
    private readonly ICircuitOverseerVisitExportService _export;
    private readonly GroupListExportFlow _groupList;
    // Paging hydrates from persisted settings in the constructor with the save paths
    // held back, so construction cannot write the stored values back.
    private bool _suppressPagingPersist;

    /// <summary>
    /// Stays empty until a year with groups loads; RebuildPools and RequestDeleteGroupAsync read
    /// from it, so an empty snapshot yields empty pools and no deletable group.
    /// </summary>
    private GroupManagementSnapshot _lastSnapshot = GroupManagementSnapshot.Empty(0);

    /// <summary>Raised after a successful structural change (create / move / (un)assign),
    /// so host surfaces can mark themselves stale.</summary>
    public event EventHandler? GroupStructureChanged;

    public GroupManagementViewModel(
        IGroupManagementService service,
        IActiveServiceYearProvider activeYear,
        IStatusReporter status,
        IDialogService dialogs,
        ISettingsStore settings,
        IKartotekaNavigator navigator,
        ICircuitOverseerVisitExportService export,
        GroupListExportFlow groupList)
    {
        ArgumentNullException.ThrowIfNull(service);
        ArgumentNullException.ThrowIfNull(activeYear);
        ArgumentNullException.ThrowIfNull(status);
        ArgumentNullException.ThrowIfNull(dialogs);
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(navigator);
        ArgumentNullException.ThrowIfNull(export);
        ArgumentNullException.ThrowIfNull(groupList);

        _service = service;
        _activeYear = activeYear;
        _status = status;
        _dialogs = dialogs;
        _settings = settings;
        _navigator = navigator;
        _export = export;
        _groupList = groupList;

        // The setters below fire OnPagingEnabledChanged and OnPageSizeChanged, which would
        // otherwise write the values just read back to the store.
        _suppressPagingPersist = true;
        PagingEnabled = _settings.Get<bool>(AppSettingKeys.GroupManagementPagingEnabled);
        // A stored size of zero or below is lifted to 1, so the first page is never empty.
        PageSize = Math.Max(1, _settings.Get<int>(AppSettingKeys.GroupManagementPageSize));
        _suppressPagingPersist = false;

        // A service-year switch rebuilds every column from the new year's rows.
        _activeYear.ActiveYearChanged += (_, _) => Reload();
        Reload();
    }

    [ObservableProperty]
    public partial string StatusText { get; private set; } = "";

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasNoYear))]
    [NotifyCanExecuteChangedFor(nameof(GenerateGroupListPdfCommand))]
    public partial bool HasYear { get; private set; }

    public bool HasNoYear => !HasYear;

    public ObservableCollection<GroupColumnViewModel> Groups { get; } = [];
    public ObservableCollection<GroupMemberItemViewModel> Ungrouped { get; } = [];
    public ObservableCollection<GroupMemberItemViewModel> UnassignedInactive { get; } = [];

    public bool HasGroups => Groups.Count > 0;
    public bool HasUngrouped => Ungrouped.Count > 0;
    public bool HasUnassignedInactive => UnassignedInactive.Count > 0;

    /// <summary>Which holding pool the right-hand column shows: the non-member
    /// publishers (<c>false</c>, default) or the inactive-out-of-field roster
    /// (<c>true</c>). One column, one tab control.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowUngroupedPool))]
    private bool _showInactivePool;

    /// <summary>Mirror of <see cref="ShowInactivePool"/> for bindings written
    /// against the "show the Members pool" reading.</summary>
    public bool ShowUngroupedPool => !ShowInactivePool;

    [RelayCommand]
    private void SelectUngroupedTab() => ShowInactivePool = false;

    [RelayCommand]
    private void SelectInactiveTab() => ShowInactivePool = true;

    [ObservableProperty]
    private string _searchText = "";

    /// <summary>Narrows both the Ungrouped and Unassigned inactive pools.</summary>
    partial void OnSearchTextChanged(string value) => RebuildPools();

    /// <summary>Collapse of the member list.</summary>
    [ObservableProperty]
    private bool _isMembersExpanded = true;

    /// <summary>Collapse of the whole inactive section.</summary>
    [ObservableProperty]
    private bool _isInactiveExpanded = true;

    [RelayCommand]
    private void ToggleMembers() => IsMembersExpanded = !IsMembersExpanded;

    [RelayCommand]
    private void ToggleInactive() => IsInactiveExpanded = !IsInactiveExpanded;

    [ObservableProperty]
    private bool _pagingEnabled;

    partial void OnPagingEnabledChanged(bool value)
    {
        if (!_suppressPagingPersist)
            _settings.Set(AppSettingKeys.GroupManagementPagingEnabled, value);
        ApplyPaging();
    }

    [ObservableProperty]
    private int _pageSize;

    partial void OnPageSizeChanged(int value)
    {
        // Re-entrant clamp: setting PageSize to 1 raises this handler again with 1, and that call
        // persists the value and reapplies paging, so this pass returns without doing either.
        if (value < 1)
        {
            PageSize = 1;
            return;
        }
        if (!_suppressPagingPersist)
            _settings.Set(AppSettingKeys.GroupManagementPageSize, value);
        ApplyPaging();
    }

    /// <summary>Group-column alignment pass — mirrors Publishers.ApplyPaging.</summary>
    private void ApplyPaging()
    {
        foreach (var g in Groups)
            g.ApplyPaging(PagingEnabled, PageSize);
    }

    /// <summary>The group shown in the single group surface.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelectedGroup))]
    [NotifyPropertyChangedFor(nameof(SelectedGroupPositionLabel))]
    [NotifyPropertyChangedFor(nameof(CanGoPrevGroup))]
    [NotifyPropertyChangedFor(nameof(CanGoNextGroup))]
    [NotifyCanExecuteChangedFor(nameof(PrevGroupCommand))]
    [NotifyCanExecuteChangedFor(nameof(NextGroupCommand))]
    private GroupColumnViewModel? _selectedGroup;

    public bool HasSelectedGroup => SelectedGroup is not null;

    /// <summary>
    /// Index is one-based for display, e.g. the third of five groups shows "3 / 5".
    /// </summary>
    public string SelectedGroupPositionLabel =>
        SelectedGroup is null
            ? ""
            : $"Grupa {SelectedGroup.Number} · {Groups.IndexOf(SelectedGroup) + 1} / {Groups.Count}";

    public bool CanGoPrevGroup => SelectedGroup is not null && Groups.IndexOf(SelectedGroup) > 0;

    public bool CanGoNextGroup => SelectedGroup is not null && Groups.IndexOf(SelectedGroup) < Groups.Count - 1;

    [RelayCommand(CanExecute = nameof(CanGoPrevGroup))]
    private void PrevGroup()
    {
        // -1 when nothing is selected, and IndexOf also gives -1 for a group no longer in Groups;
        // both fail the bound checks below.
        var i = SelectedGroup is null ? -1 : Groups.IndexOf(SelectedGroup);
        if (i > 0)
            SelectedGroup = Groups[i - 1];
    }

    [RelayCommand(CanExecute = nameof(CanGoNextGroup))]
    private void NextGroup()
    {
        var i = SelectedGroup is null ? -1 : Groups.IndexOf(SelectedGroup);
        if (i >= 0 && i < Groups.Count - 1)
            SelectedGroup = Groups[i + 1];
    }

    [ObservableProperty]
    private bool _includeOutOfRangePioneers;

    [RelayCommand(CanExecute = nameof(HasYear))]
    private Task GenerateGroupListPdfAsync() => _groupList.RunAsync(_activeYear.ActiveYear);

    /// <summary>The earlier year to import groups from, or <c>null</c>. Set only while
    /// the active year has no groups; drives the grid's "Import from <c>{n}</c>"
    /// button.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanImportGroups))]
    [NotifyPropertyChangedFor(nameof(ImportGroupsButtonLabel))]
    [NotifyCanExecuteChangedFor(nameof(ImportGroupsFromPreviousYearCommand))]
    public partial int? ImportSourceYear { get; private set; }

    /// <summary>"Import from 2025" — formatted from <see cref="ImportSourceYear"/> so the
    /// button always names the year it actually copies from.</summary>
    public string ImportGroupsButtonLabel => ImportSourceYear is { } y
        ? string.Format(CongregationDirectoryManager.Core.Localization.Strings.ImportGroupsFromYearButtonFormat, y)
        : "";

    /// <summary>
    /// Chooses the word form from the count: 1 takes the singular, counts ending in 2–4 take the
    /// "few" form except 12–14, and everything else the "many" form. For example 3 and 22 take
    /// "few"; 5, 12 and 111 take "many".
    /// </summary>
    internal static string GroupsPhrase(int count) =>
        $"{count} {(count == 1 ? Strings.GroupWordOne : count % 10 is >= 2 and <= 4 && count % 100 is not (>= 12 and <= 14) ? Strings.GroupWordFew : Strings.GroupWordMany)}";

    /// <summary>Reload the grid for the current service year.</summary>
    public void Reload()
    {
        var year = _activeYear.ActiveYear;
        HasYear = year > 0;
        // Captured before Groups is cleared, because clearing does not reset SelectedGroup but the
        // column it points at is about to be replaced.
        var previousNumber = SelectedGroup?.Number;
        Groups.Clear();
        Ungrouped.Clear();
        UnassignedInactive.Clear();

        // A year of zero or below means no service year is active, so every column and the import
        // offer are cleared and the empty snapshot replaces the old one.
        if (year <= 0)
        {
            SelectedGroup = null;
            ImportSourceYear = null;
            StatusText = CongregationDirectoryManager.Core.Localization.Strings.NoServiceYearImportOrCreate;
            _lastSnapshot = GroupManagementSnapshot.Empty(0);
            RaisePoolFlags();
            return;
        }

        try
        {
            var snapshot = _service.ListGroups(year);
            foreach (var g in snapshot.Groups)
                Groups.Add(new GroupColumnViewModel(g, this, PagingEnabled, PageSize));

            // The pools must be built before the selection assignment: a single-group
            // year never changes the selection again, so nothing else would
            // rebuild them from the (initially empty) snapshot.
            _lastSnapshot = snapshot;
            RebuildPools();

            // Keep the selected group across a reload (year switch, move); fall back to
            // the first group; clear when the year has none.
            SelectedGroup = Groups.FirstOrDefault(g => g.Number == previousNumber) ?? Groups.FirstOrDefault();

            // Only surfaces when the current year has no groups at all.
            ImportSourceYear = snapshot.Groups.Count == 0
                ? _service.ResolvePreviousYearWithGroups(year)
                : null;

            StatusText = string.Format(
                CongregationDirectoryManager.Core.Localization.Strings.GroupManagementStatusFormat,
                snapshot.Groups.Count,
                snapshot.Ungrouped.Count,
                snapshot.UnassignedInactive.Count);
        }
        catch (Exception ex)
        {
            ImportSourceYear = null;
            _status.Report(StatusSeverity.Error, string.Format(Strings.ServiceGroupsLoadErrorFormat, ex.Message));
        }

        // Raised on every path past the guard, success or failure, because the collections were
        // cleared at the top either way.
        RaisePoolFlags();
        OnPropertyChanged(nameof(SelectedGroupPositionLabel));
        OnPropertyChanged(nameof(CanGoPrevGroup));
        OnPropertyChanged(nameof(CanGoNextGroup));
        PrevGroupCommand.NotifyCanExecuteChanged();
        NextGroupCommand.NotifyCanExecuteChanged();
    }

    private void RaisePoolFlags()
    {
        OnPropertyChanged(nameof(HasGroups));
        OnPropertyChanged(nameof(HasUngrouped));
        OnPropertyChanged(nameof(HasUnassignedInactive));
        // CanImportGroups depends on ImportSourceYear, which Reload changes, so its notification
        // travels with the pool flags.
        OnPropertyChanged(nameof(CanImportGroups));
        ImportGroupsFromPreviousYearCommand.NotifyCanExecuteChanged();
    }

    /// <summary>Rebuild both item pools from the snapshot, applying the search filter.</summary>
    private void RebuildPools()
    {
        Ungrouped.Clear();
        foreach (var m in FilterPool(_lastSnapshot.Ungrouped))
            Ungrouped.Add(new GroupMemberItemViewModel(m));
        UnassignedInactive.Clear();
        foreach (var m in FilterPool(_lastSnapshot.UnassignedInactive))
            UnassignedInactive.Add(new GroupMemberItemViewModel(m));
        RaisePoolFlags();
    }

    private IEnumerable<GroupMemberView> FilterPool(IReadOnlyList<GroupMemberView> source)
    {
        if (string.IsNullOrWhiteSpace(SearchText))
            return source;
        // Both the query and each name are folded the same way and compared ordinally, so a match
        // ignores diacritics but still depends on letter case.
        var needle = DiacriticFolding.Fold(SearchText);
        return source.Where(m => DiacriticFolding.Fold(m.DisplayName).Contains(needle, StringComparison.Ordinal));
    }

    [RelayCommand]
    private void AddGroup()
    {
        var year = _activeYear.ActiveYear;
        if (year <= 0) return;
        Guarded(() =>
        {
            var number = _service.CreateGroup(year);
            Reload();
            // Land on the freshly created group.
            SelectedGroup = Groups.FirstOrDefault(g => g.Number == number) ?? SelectedGroup;
            _status.Report(StatusSeverity.Info, string.Format(Strings.GroupCreatedFormat, number));
        });
    }

    // ---- Drop mutation entry points (called by the column's menu + drop layer) ----

    /// <summary>Add a holding-pool publisher to the selected group (member grid's
    /// add affordance).</summary>
    public void AddToSelectedGroup(string publisherKey)
    {
        if (SelectedGroup is { } group)
            MoveMember(publisherKey, group.Number);
    }

    /// <summary>Assign an inactive holding-pool row to the selected group
    /// (unassigned-grid add affordance; position/out-of-field guards in the
    /// service).</summary>
    public void AssignInactiveToSelectedGroup(int publisherId)
    {
        if (SelectedGroup is { } group)
            AssignInactive(publisherId, group.GroupId);
    }

    /// <summary>Open a group member's service report — dbl-click in the box.</summary>
    public void OpenMember(GroupMemberItemViewModel member)
    {
        if (member is null || member.IsNonePlaceholder || string.IsNullOrEmpty(member.Key))
            return;
        _navigator.OpenServiceReportFor(member.Key);
    }

    public void MoveMember(string publisherKey, int? targetGroupNumber)
    {
        var year = _activeYear.ActiveYear;
        if (year <= 0 || string.IsNullOrEmpty(publisherKey)) return;
        Guarded(() =>
        {
            _service.MoveMember(publisherKey, year, targetGroupNumber);
            Reload();
        });
    }

    public void AssignInactive(int publisherId, int? groupId)
    {
        var year = _activeYear.ActiveYear;
        if (year <= 0) return;
        Guarded(() =>
        {
            _service.AssignInactiveToGroup(year, publisherId, groupId);
            Reload();
        });
    }

    public void SetOverseerRole(int groupId, int? publisherId) =>
        GuardedRole(() => _service.SetOverseer(groupId, publisherId), Strings.RoleOverseerAccusative);

    public void SetAssistantRole(int groupId, int? publisherId) =>
        GuardedRole(() => _service.SetAssistant(groupId, publisherId), Strings.RoleAssistantAccusative);

    private void Guarded(Action action)
    {
        try
        {
            action();
            // Raised only when the action completes without throwing; failed mutations do not mark
            // hosts stale.
            GroupStructureChanged?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
            // Store/guard failures carry their own user-facing message — surface it
            // as-is; the status strip is the alert channel for these mutations.
            _status.Report(StatusSeverity.Error, ex.Message);
            // Pools may be half-rebuilt by the time the guard tripped.
            Reload();
        }
    }

    /// <summary>Role (un)set has its own message — it did not move a member.</summary>
    private void GuardedRole(Action action, string what)
    {
        try
        {
            action();
            _status.Report(StatusSeverity.Info, string.Format(Strings.RoleUpdatedFormat, what));
        }
        catch (Exception ex)
        {
            _status.Report(StatusSeverity.Error, ex.Message);
            Reload(); // combos may have fallen out of sync with the store
        }
    }
}
