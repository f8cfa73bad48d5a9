using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Navigation;

/// <summary>
/// Opens group management, e.g. right after a service year is created (it shows the active year,
/// which the year selector has just switched to).
/// </summary>
public sealed class GroupManagementNavigator(Lazy<ShellViewModel> shell, Func<GroupManagementViewModel> groupManagement) : IGroupManagementNavigator
{
    public void RequestNavigation(int year) => shell.Value.Show(groupManagement());
}
