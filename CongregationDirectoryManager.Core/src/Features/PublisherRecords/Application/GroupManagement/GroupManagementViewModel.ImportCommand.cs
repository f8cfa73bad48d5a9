using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;

public sealed partial class GroupManagementViewModel
{
    /// <summary>
    /// True when an earlier year with groups is available to copy — drives the
    /// grid's import button and its availability.
    /// </summary>
    public bool CanImportGroups => ImportSourceYear is not null;

    /// <summary>
    /// Confirmable whole-year copy of the predecessor year's groups.
    /// Declined or unconfirmed = no-op.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanImportGroups))]
    private async Task ImportGroupsFromPreviousYearAsync()
    {
        var year = _activeYear.ActiveYear;
        // Checked again here because the year or the source year can change between evaluating
        // CanExecute and running the command.
        if (year <= 0 || ImportSourceYear is not int sourceYear)
            return;

        if (!await _dialogs.ShowConfirmAsync(
                Strings.ImportGroupsConfirmTitle,
                string.Format(Strings.ImportGroupsConfirmFormat, sourceYear, year)))
            return;

        Guarded(() =>
        {
            // Runs after the awaited dialog, so sourceYear is the value captured before
            // confirmation, not a value re-read afterwards.
            var result = _service.ImportGroupsFromYear(sourceYear, year);
            Reload();
            var status = string.Format(
                Strings.GroupsImportedStatusFormat,
                GroupsPhrase(result.GroupsCreated),
                result.SourceYear,
                result.MembersAssigned,
                result.InactiveAssigned);
            // The suffix appears only when some members could not be carried over; it names the
            // target year reported by the service.
            if (result.MembersSkipped > 0)
                status += string.Format(
                    Strings.GroupsImportedSkippedSuffixFormat,
                    result.MembersSkipped,
                    result.TargetYear);
            _status.Report(StatusSeverity.Info, status);
        });
    }
}
