namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;

/// <summary>
/// One row of an outsider sheet as read from its source.
/// </summary>
public sealed record RawOutsiderRow(
    int RowNumber,
    string Key,
    string DisplayName,
    string ContactInfo,
    string AdditionalInfo,
    bool ContactSucceeded,
    string ContactDate);
