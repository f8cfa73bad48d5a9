/*
 * Presents one service group's roster: overseer and assistant labels, a sortable and searchable
 * list of active members shown through a paged view, and a separate list of inactive members that
 * can be expanded. The active member list built in the constructor is kept unchanged as the
 * source. Each sort or search rebuilds Members from it, filtering first and then sorting, and
 * passes the result to MembersPage through SetSource. The search text is stored so that a later
 * sort reapplies it. Opening a member hands that member's key to the navigator.
 */
using System.Collections.Generic;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Reports.Groups.Application;

// Karta jednej grupy: opiekun + pomocnik + lista zborników z sortowaniem.
// MembersPage opakowuje te sama posortowana liste co Members.
public sealed partial class ServiceGroupRosterCardViewModel : ObservableObject
{
    private readonly IKartotekaNavigator _navigator;
    /// <summary>
    /// Shared by the Sort command and both icon properties; it is created with the name column.
    /// </summary>
    private readonly ListSortState _sort = new(NameColumn);
    /// <summary>
    /// Active members in snapshot order, unfiltered and unsorted; every filter and sort starts from
    /// this list.
    /// </summary>
    private readonly IReadOnlyList<GroupMemberItemViewModel> _members;
    private string _searchText = "";

    /// <summary>
    /// Shown in place of the overseer or assistant name when the view has none.
    /// </summary>
    private const string NotAssigned = "— nie przydzielono —";

    // Klucze kolumn sortowania.
    internal const string NameColumn = "Name";
    internal const string RoleColumn = "Role";

    public ServiceGroupRosterCardViewModel(
        ServiceGroupView view,
        IKartotekaNavigator navigator,
        bool pagingEnabled,
        int pageSize)
    {
        _navigator = navigator;
        Number = view.Number;
        Label = view.Label;

        var members = new List<GroupMemberItemViewModel>();
        members.AddRange(view.Members.Select(m => new GroupMemberItemViewModel(m)));
        _members = members;

        var inactive = new List<GroupMemberItemViewModel>();
        inactive.AddRange(view.InactiveMembers.Select(m => new GroupMemberItemViewModel(m)));
        InactiveMembers = inactive;

        OverseerDisplay = view.Overseer?.DisplayName ?? NotAssigned;
        AssistantDisplay = view.Assistant?.DisplayName ?? NotAssigned;
        HasOverseer = view.Overseer is not null;
        HasAssistant = view.Assistant is not null;

        // Na starcie filtr jest pusty, wiec wystarczy samo sortowanie.
        Members = ApplySort(_members, _sort);
        // The paged view starts from the same list instance as Members. Later changes swap its
        // source through SetSource instead of creating a new view.
        MembersPage = new PagedView<GroupMemberItemViewModel>(Members, pagingEnabled, pageSize);
    }

    public int Number { get; }

    public string Label { get; }

    [ObservableProperty]
    public partial IReadOnlyList<GroupMemberItemViewModel> Members { get; private set; }

    public PagedView<GroupMemberItemViewModel> MembersPage { get; }

    public void ApplyPaging(bool enabled, int pageSize) => MembersPage.SetPaging(enabled, pageSize);

    public IReadOnlyList<GroupMemberItemViewModel> InactiveMembers { get; }

    public AppIcon NameSortIcon => _sort.IconFor(NameColumn);

    public AppIcon RoleSortIcon => _sort.IconFor(RoleColumn);

    [RelayCommand]
    private void Sort(string column)
    {
        // The toggle runs before the rebuild, so ApplySort reads the new column and direction.
        _sort.Toggle(column);

        // Sortowanie nie zmienia filtra; lista jest wyliczana ponownie z aktualnym tekstem
        // wyszukiwania.
        Members = ApplySort(ApplyFilter(_members, _searchText), _sort);
        MembersPage.SetSource(Members);

        // The icons are computed from the sort state, so their change notifications are raised by
        // hand. Counts are not raised here because sorting keeps the same members.
        OnPropertyChanged(nameof(NameSortIcon));
        OnPropertyChanged(nameof(RoleSortIcon));
    }

    // Filtr podciagow po wyswietlanej nazwie; porownanie porzadkowe po zwinieciu diakrytykow.
    public void SetSearchFilter(string searchText)
    {
        _searchText = searchText;

        Members = ApplySort(ApplyFilter(_members, _searchText), _sort);
        MembersPage.SetSource(Members);

        // Filtering can change how many members remain, so the derived count properties are
        // announced explicitly.
        OnPropertyChanged(nameof(MemberCount));
        OnPropertyChanged(nameof(HasMembers));
    }

    private static IReadOnlyList<GroupMemberItemViewModel> ApplyFilter(IReadOnlyList<GroupMemberItemViewModel> members, string searchText)
    {
        // Null, empty or whitespace-only text returns the input list itself, so the full roster
        // shows.
        if (string.IsNullOrWhiteSpace(searchText))
        {
            return members;
        }

        var needle = DiacriticFolding.Fold(searchText);
        var filtered = new List<GroupMemberItemViewModel>();
        // The needle and every display name both pass through DiacriticFolding.Fold before an
        // ordinal substring test, so matching depends entirely on what Fold normalises.
        filtered.AddRange(members.Where(m => DiacriticFolding.Fold(m.DisplayName).Contains(needle, StringComparison.Ordinal)));

        return new List<GroupMemberItemViewModel>(filtered);
    }

    private static IReadOnlyList<GroupMemberItemViewModel> ApplySort(IReadOnlyList<GroupMemberItemViewModel> members, ListSortState sort)
    {
        var comparer = NameCollation.Comparer;
        var asc = sort.Direction == SortDirection.Ascending;
        // Role sorting keys on the appointment text; any other column key, including the name
        // column, keys on the display name.
        Func<GroupMemberItemViewModel, string> key = sort.ActiveColumn == RoleColumn
            ? m => m.AppointmentDisplay
            : m => m.DisplayName;

        // Ties in the primary key are broken by display name, always ascending. For example, a
        // descending role order still lists each role's members alphabetically.
        return (asc ? members.OrderBy(key, comparer) : members.OrderByDescending(key, comparer))
            .ThenBy(m => m.DisplayName, comparer)
            .ToList();
    }

    public string OverseerDisplay { get; }

    public string AssistantDisplay { get; }

    public bool HasOverseer { get; }

    public bool HasAssistant { get; }

    public int MemberCount => Members.Count;

    public int InactiveCount => InactiveMembers.Count;

    public bool HasInactive => InactiveMembers.Count > 0;

    public bool HasMembers => Members.Count > 0;

    [ObservableProperty]
    public partial bool IsInactiveExpanded { get; set; }

    [RelayCommand]
    private void ToggleInactive() => IsInactiveExpanded = !IsInactiveExpanded;

    [RelayCommand]
    private void OpenMember(GroupMemberItemViewModel? member)
    {
        // Null members and members with an empty key are ignored, so the navigator only receives
        // non-empty keys.
        if (member is not null && !string.IsNullOrEmpty(member.Key))
        {
            _navigator.OpenServiceReportFor(member.Key);
        }
    }
}
