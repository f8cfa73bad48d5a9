/*
 * Export entry point that checks the request on the caller's thread. On a pool thread it then
 * loads the year's groups, builds the document and hands it to GroupListPdfWriter, returning that
 * writer's int result.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.GroupList;

/// <summary>
/// Reads the groups at call time, builds and writes the sheet off the calling thread,
/// cancellable, and creates the destination folder itself when it is absent.
/// </summary>
public sealed class GroupListExportService : IGroupListExportService
{
    private readonly IGroupManagementService _groups;

    public GroupListExportService(IGroupManagementService groups)
    {
        ArgumentNullException.ThrowIfNull(groups);
        _groups = groups;
    }

    public Task<int> ExportAsync(GroupListExportRequest request, CancellationToken cancellationToken = default)
    {
        // These checks run before Task.Run, so an invalid request throws from ExportAsync itself
        // instead of producing a faulted task.
        ArgumentNullException.ThrowIfNull(request);
        ArgumentException.ThrowIfNullOrWhiteSpace(request.DestinationFile);
        ArgumentNullException.ThrowIfNull(request.Congregation);

        // Passing the token means a request that is already cancelled yields a cancelled task
        // without running. Once the work has started, cancellation is checked only at its first
        // line.
        return Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();

            GroupListDocument document = GroupListDocumentBuilder.Build(
                _groups.ListGroups(request.Year),
                request.Congregation,
                request.ValidFrom,
                request.IncludeCaredForInactive);

            // GetDirectoryName gives null or empty for a bare file name, so no folder is created
            // in that case.
            string? directory = Path.GetDirectoryName(request.DestinationFile);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);

            return GroupListPdfWriter.Write(request.DestinationFile, document);
        }, cancellationToken);
    }
}
