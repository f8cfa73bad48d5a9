namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;

/// <summary>
/// One outsider sheet read from a source file, with its
/// <see cref="ServiceYear"/>, <see cref="Period"/> and rows.
/// </summary>
public sealed record OutsiderSheetData(
    string SourceFile,
    int ServiceYear,
    int Period,
    IReadOnlyList<RawOutsiderRow> Rows);
