/*
 * Deletes a group of the active service year once the user confirms, then reloads the grid and
 * reports status.
 */
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;

public sealed partial class GroupManagementViewModel
{
    /// <summary>
    /// Delete one group after its confirm dialog.
    /// </summary>
    public async Task RequestDeleteGroupAsync(GroupColumnViewModel? column)
    {
        if (column is null)
            return;
        var number = column.Number;
        var year = _activeYear.ActiveYear;
        if (year <= 0)
            return;
        // The column holds only the number; the store id comes from the last reloaded snapshot, so
        // a group absent there is skipped without a message.
        var group = _lastSnapshot.Groups.FirstOrDefault(g => g.Number == number);
        if (group is null)
            return;

        if (!await _dialogs.ShowConfirmAsync(
                Strings.DeleteGroupConfirmTitle,
                string.Format(Strings.DeleteGroupConfirmFormat, number)))
            return;

        // Guarded raises GroupStructureChanged on success; on failure it reports the exception
        // message and reloads instead.
        Guarded(() =>
        {
            int groupId = group.Id;
            _service.DeleteGroup(groupId);
            Reload();
            _status.Report(StatusSeverity.Info, Strings.GroupDeletedStatus);
        });
    }
}
