using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.GroupList;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupList;

/// <summary>
/// Export of group lists, built on dialogs, settings, status reporting and the export service.
/// </summary>
public sealed class GroupListExportFlow
{
    private readonly IDialogService _dialogs;
    private readonly ISettingsStore _settings;
    private readonly IStatusReporter _status;
    private readonly IGroupListExportService _export;

    public GroupListExportFlow(IDialogService dialogs, ISettingsStore settings, IStatusReporter status, IGroupListExportService export)
    {
        // All four dependencies are checked here, so a missing one fails at construction instead
        // of partway through an export.
        ArgumentNullException.ThrowIfNull(dialogs);
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(status);
        ArgumentNullException.ThrowIfNull(export);
        _dialogs = dialogs;
        _settings = settings;
        _status = status;
        _export = export;
    }
}
