/*
 * Builds one column of the group editor from a ServiceGroupView. It wraps the active and inactive
 * members, pages the active list, and fills the overseer and assistant pickers with a placeholder
 * followed by every active member. Choosing someone in a picker passes that publisher's id, or
 * null for the placeholder, to the owning GroupManagementViewModel, and the delete command also
 * goes through the owner. The _ready flag stays false while the constructor sets the first
 * selections, so loading a group doesn't send role changes back to the owner.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Shared;
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;
public sealed partial class GroupColumnViewModel : ObservableObject
{
    private readonly GroupManagementViewModel _owner;
    /// <summary>
    /// Set only at the end of the constructor; until then the role setters store the value but
    /// don't call the owner.
    /// </summary>
    private readonly bool _ready;
    private GroupMemberItemViewModel _overseer;
    private GroupMemberItemViewModel _assistant;
    public ObservableCollection<GroupMemberItemViewModel> Members { get; } = new();
    public ObservableCollection<GroupMemberItemViewModel> InactiveMembers { get; } = new();
    public ObservableCollection<GroupMemberItemViewModel> OverseerOptions { get; } = new();
    public ObservableCollection<GroupMemberItemViewModel> AssistantOptions { get; } = new();
    public GroupColumnViewModel(ServiceGroupView view, GroupManagementViewModel owner, bool pagingEnabled, int pageSize)
    {
        _owner = owner;
        GroupId = view.Id;
        Number = view.Number;
        Label = view.Label;
        foreach (var member in view.Members)
        {
            Members.Add(new GroupMemberItemViewModel(member));
        }
        foreach (var inactive in view.InactiveMembers)
        {
            InactiveMembers.Add(new GroupMemberItemViewModel(inactive));
        }
        MembersPage = new PagedView<GroupMemberItemViewModel>(Members, pagingEnabled, pageSize);
        // The placeholder comes first so a role can be set to no one. The option lists hold the
        // same item objects as Members, so the item ResolveSelected returns is one the pickers
        // contain.
        OverseerOptions.Add(GroupMemberItemViewModel.NonePlaceholder);
        AssistantOptions.Add(GroupMemberItemViewModel.NonePlaceholder);
        foreach (var member in Members)
        {
            OverseerOptions.Add(member);
            AssistantOptions.Add(member);
        }
        // An overseer or assistant id that doesn't match any active member falls back to the
        // placeholder.
        Overseer = ResolveSelected(view.Overseer?.PublisherId);
        Assistant = ResolveSelected(view.Assistant?.PublisherId);
        _ready = true;
    }
    public int GroupId { get; }
    public int Number { get; }
    public string Label { get; }
    public PagedView<GroupMemberItemViewModel> MembersPage { get; }
    public void ApplyPaging(bool enabled, int pageSize) => MembersPage.SetPaging(enabled, pageSize);
    public int MemberCount => Members.Count;
    public int InactiveCount => InactiveMembers.Count;
    public bool HasMembers => Members.Count > 0;
    public bool HasInactive => InactiveMembers.Count > 0;
    public GroupMemberItemViewModel Overseer
    {
        get => _overseer;
        set
        {
            // A null selection is ignored and the current role stays; a role is cleared by
            // choosing the placeholder, which ResolveId turns into null.
            if (value is null)
            {
                return;
            }
            // SetProperty returns false when the value is unchanged, so choosing the same item
            // again makes no owner call.
            if (!SetProperty(ref _overseer, value))
            {
                return;
            }
            if (_ready)
            {
                _owner.SetOverseerRole(GroupId, ResolveId(value));
            }
        }
    }
    public GroupMemberItemViewModel Assistant
    {
        get => _assistant;
        set
        {
            if (value is null)
            {
                return;
            }
            if (!SetProperty(ref _assistant, value))
            {
                return;
            }
            if (_ready)
            {
                _owner.SetAssistantRole(GroupId, ResolveId(value));
            }
        }
    }
    [RelayCommand]
    private Task Delete() => _owner.RequestDeleteGroupAsync(this);
    private GroupMemberItemViewModel ResolveSelected(int? publisherId)
    {
        if (!publisherId.HasValue)
        {
            return GroupMemberItemViewModel.NonePlaceholder;
        }
        var id = publisherId.Value;
        // Only active members are searched; for example, id 7 with no member 7 in Members gives
        // the placeholder.
        return Members.FirstOrDefault(m => m.PublisherId == id) ?? GroupMemberItemViewModel.NonePlaceholder;
    }
    private static int? ResolveId(GroupMemberItemViewModel value)
        => value is null || value.IsNonePlaceholder ? null : value.PublisherId;
}
