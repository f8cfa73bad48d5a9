/*
 * Exports contacts asynchronously and returns a summary of what was written.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

public interface IContactExportService
{
    Task<ContactExportSummary> ExportAsync(ContactExportRequest request, CancellationToken cancellationToken = default);
}
