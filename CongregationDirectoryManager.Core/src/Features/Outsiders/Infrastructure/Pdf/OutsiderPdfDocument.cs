namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;

/// <summary>
/// The outsider sheet: its title, subtitle and rows.
/// </summary>
public sealed record OutsiderPdfDocument(
    string Title,
    string Subtitle,
    IReadOnlyList<OutsiderPdfRow> Rows,
    int ServiceYear = 0,
    int Period = 0);

/// <summary>One outsider.</summary>
public sealed record OutsiderPdfRow(
    string Key,
    string FullName,
    string RemovalDate,
    string Notes,
    string Responsible,
    string Deadline,
    string ContactInfo,
    string AdditionalInfo,
    bool ContactSucceeded,
    string ContactDate);
