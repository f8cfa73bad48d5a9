namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>One contact row as read from a sheet: the cells as text, the key and group when the sheet has them.</summary>
public sealed record RawContactRow(
    int RowNumber,
    string Name,
    string Address,
    string Phone,
    string Emergency,
    string Key,
    string Section);
