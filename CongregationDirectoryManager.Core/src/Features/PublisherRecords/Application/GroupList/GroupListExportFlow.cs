/*
 * Runs the interactive export of one year's group list: it loads the congregation profile, asks
 * for options seeded with today's date and the stored inactive-names flag, then asks for a save
 * path, exports, reports success and opens the file. Cancelling either dialog ends the run without
 * exporting. The settings store is both read for the initial flag and written with the chosen one.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.GroupList;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupList;

public sealed class GroupListExportFlow
{
    private readonly IDialogService _dialogs;
    private readonly ISettingsStore _settings;
    private readonly IStatusReporter _status;
    private readonly IGroupListExportService _export;

    public GroupListExportFlow(IDialogService dialogs, ISettingsStore settings, IStatusReporter status, IGroupListExportService export)
    {
        // Every dependency is required; a null one throws ArgumentNullException before any field
        // is set.
        ArgumentNullException.ThrowIfNull(dialogs);
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(status);
        ArgumentNullException.ThrowIfNull(export);
        _dialogs = dialogs;
        _settings = settings;
        _status = status;
        _export = export;
    }

    /// <summary>
    /// Asks for the list options (valid-from date, cared-for inactive names) and the file, writes
    /// the group list of <paramref name="year"/> and opens it. The inactive-names choice is kept
    /// for next time.
    /// </summary>
    public async Task RunAsync(int year)
    {
        var congregation = CongregationProfile.Load(_settings);
        var initial = new GroupListExportOptions(
            DateOnly.FromDateTime(DateTime.Today), _settings.Get(AppSettingKeys.GroupListIncludeCaredForInactive));
        var options = await _dialogs.ShowGroupListExportOptionsAsync(initial, congregation.HeaderLabel);
        if (options is null)
            return;

        // Stored before the save dialog, so the choice persists even if the path is cancelled or
        // the export fails.
        _settings.Set(AppSettingKeys.GroupListIncludeCaredForInactive, options.IncludeCaredForInactive);
        var path = await _dialogs.SaveFileAsync(Strings.GroupListSaveDialogTitle, Strings.GroupListFileName);
        // A null or empty path counts as cancel.
        if (string.IsNullOrEmpty(path))
            return;

        // Any exception from exporting or opening is shown as an error dialog with its message and
        // not rethrown, so RunAsync completes normally.
        try
        {
            await _export.ExportAsync(new GroupListExportRequest(year, path, congregation, options.ValidFrom, options.IncludeCaredForInactive));
            _status.Report(StatusSeverity.Success, string.Format(Strings.GroupListSavedFormat, path));
            _dialogs.OpenFile(path);
        }
        catch (Exception ex)
        {
            await _dialogs.ShowErrorAsync(Strings.ExportErrorTitle, ex.Message);
        }
    }
}
