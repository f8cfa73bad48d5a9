namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// Per-row progress notification for the contact-spreadsheet import,
/// carrying the processed row count, the total and the current
/// publisher's display name.
/// </summary>
public sealed record ContactImportProgress(
    int Processed,
    int Total,
    string CurrentName);
