/*
 * Picks the contact export file type: Excel workbook or PDF.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

public enum ContactExportFormat
{
    Excel,
    Pdf,
}
