using System.Text;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using ExcelDataReader;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Extraction;

/// <summary>
/// xlsx (SharedStrings + progressive read) and legacy xls via ExcelDataReader, as a progressive provider
/// (BIFF sheets decode lazily on <c>NextResult</c>) — whole-workbook materialization would be an unbounded
/// spike on big legacy files. One unit per sheet.
/// </summary>
public sealed class ExcelTextExtractor : IDocumentTextExtractor
{
    private static readonly HashSet<string> Extensions = new(StringComparer.Ordinal) { "xlsx", "xls" };

    static ExcelTextExtractor()
    {
        // ExcelDataReader needs the 1252 code page for legacy workbooks.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    public bool CanHandle(DocumentKind kind, string extension) => Extensions.Contains(extension);

    public IReadOnlyList<ExtractedUnit> Extract(string path, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        using var stream = File.OpenRead(path);
        using var reader = ExcelReaderFactory.CreateReader(stream);

        List<ExtractedUnit> units = [];
        var number = 0;
        // do/while is used because the reader starts on the first sheet, so that sheet is read
        // before NextResult moves on.
        do
        {
            ct.ThrowIfCancellationRequested();
            number++;
            List<string> rows = [];
            while (reader.Read())
            {
                // Null cells become empty fields so columns stay aligned; only trailing tabs are
                // trimmed, so leading blank columns remain.
                var line = string.Join('\t', Enumerable.Range(0, reader.FieldCount)
                    .Select(i => reader.GetValue(i)?.ToString() ?? string.Empty)).TrimEnd('\t');
                // Rows made entirely of whitespace are dropped, but the sheet still yields a unit
                // even when its text is empty.
                if (line.Trim().Length > 0)
                {
                    rows.Add(line);
                }
            }

            // Sheet numbers are 1-based and follow workbook order; reader.Name supplies the sheet
            // label.
            units.Add(new ExtractedUnit(number, reader.Name, string.Join('\n', rows)));
        }
        while (reader.NextResult());

        return units;
    }
}
