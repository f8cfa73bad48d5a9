namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.GroupList;

/// <summary>Writes the service-group list of one year as a PDF; returns the page count.</summary>
public interface IGroupListExportService
{
    Task<int> ExportAsync(GroupListExportRequest request, CancellationToken cancellationToken = default);
}
