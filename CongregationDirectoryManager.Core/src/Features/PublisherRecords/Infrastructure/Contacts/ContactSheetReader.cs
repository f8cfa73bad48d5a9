/*
 * Sends a contact-sheet read to the PDF or Excel reader by file extension, passing the optional
 * password through unchanged. Any other extension throws a ContactSheetFormatException whose
 * localized message names only the file.
 */
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// Czyta surowe wiersze z arkusza kontaktów.
/// Format wykrywany po rozszerzeniu: <c>.xls/.xlsx</c> → czytnik Excela, <c>.pdf</c> → czytnik PDF.
/// Inne rozszerzenia — odrzucenie wyjątkiem.
/// </summary>
public sealed class ContactSheetReader : IContactSheetReader
{
    private readonly ExcelContactSheetReader _excel;
    private readonly ContactPdfSheetReader _pdf;

    /// <summary>
    /// Both readers are required and checked for null here, so Read never dereferences a missing
    /// reader.
    /// </summary>
    public ContactSheetReader(ExcelContactSheetReader excel, ContactPdfSheetReader pdf)
    {
        ArgumentNullException.ThrowIfNull(excel);
        ArgumentNullException.ThrowIfNull(pdf);
        _excel = excel;
        _pdf = pdf;
    }

    public IReadOnlyList<RawContactRow> Read(string filePath, string? password = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);

        // Lower-casing makes ".XLSX" or ".Pdf" match too. A path with no extension reaches the
        // rejection branch.
        return Path.GetExtension(filePath).ToLowerInvariant() switch
        {
            ".pdf" => _pdf.Read(filePath, password),
            ".xls" or ".xlsx" => _excel.Read(filePath, password),
            _ => throw new ContactSheetFormatException(
                string.Format(Strings.ContactSheetUnsupportedFormatErrorFormat, Path.GetFileName(filePath))),
        };
    }
}
