namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;

/// <summary>
/// One export of the outsider sheets: the service year and contact period (1 or 2), one file or
/// one per responsible elder, the destination (a file for <see cref="OutsiderExportLayout.Whole"/>,
/// a folder otherwise) and an optional password.
/// </summary>
public sealed record OutsiderExportRequest(
    int ServiceYear,
    int Period,
    OutsiderExportLayout Layout,
    string Destination,
    string? Password);
