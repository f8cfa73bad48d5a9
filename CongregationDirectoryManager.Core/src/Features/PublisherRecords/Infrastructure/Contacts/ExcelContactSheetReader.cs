using System.Globalization;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;
using ExcelDataReader;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// Reads Excel contact sheets. Columns are located by searching the header
/// row of each worksheet for "nazwisko", "adres", "telefon",
/// "identyfikator", "grupa" and "kontakt"/"nagl".
/// </summary>
public sealed class ExcelContactSheetReader : IContactSheetReader
{
    // ExcelDataReader needs the code-page encodings to decode legacy ".xls"
    // workbooks, hence the process-wide registration.
    static ExcelContactSheetReader()
    {
        // Registering the provider a second time has no effect, so the static constructor may run
        // alongside other registrations.
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
    }

    /// <summary>
    /// Zero-based column positions used when a header is missing: name in A, address in C, phone in
    /// E, emergency in F.
    /// </summary>
    private const int NameColumnFallback = 0;
    private const int AddressColumnFallback = 2;
    private const int PhoneColumnFallback = 4;
    private const int EmergencyColumnFallback = 5;

    /// <summary>Reads all rows of all worksheets. Throws
    /// <see cref="ContactSheetFormatException"/> when no worksheet carries a
    /// readable name header, or <see cref="ContactSheetPasswordRequiredException"/>
    /// when the workbook is password-protected (prompting, or retrying with
    /// the given password).</summary>
    public IReadOnlyList<RawContactRow> Read(string filePath, string? password = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);

        List<List<string[]>> sheets = ReadAllSheets(filePath, password);
        List<RawContactRow> result = new();
        bool anyHeader = false;

        foreach (List<string[]> grid in sheets)
        {
            // Empty worksheets and worksheets without a name header are skipped rather than
            // failing the whole workbook.
            if (grid.Count == 0)
            {
                continue;
            }

            int headerIndex = FindHeaderRow(grid);
            if (headerIndex < 0)
            {
                continue;
            }

            anyHeader = true;
            ColumnMap columns = MapColumns(grid[headerIndex]);

            for (int r = headerIndex + 1; r < grid.Count; r++)
            {
                string[] row = grid[r];
                string name = Cell(row, columns.Name);
                // Rows with no name are skipped, as is any repeated header row lower down, such as
                // on a sheet printed in several blocks.
                if (name.Length == 0 || DiacriticFolding.Contains(name, "nazwisko"))
                {
                    continue;
                }

                // The stored row number is one-based within its worksheet, so numbers from
                // different worksheets can repeat.
                result.Add(new RawContactRow(
                    r + 1,
                    name,
                    Cell(row, columns.Address),
                    Cell(row, columns.Phone),
                    Cell(row, columns.Emergency),
                    Cell(row, columns.Key),
                    Cell(row, columns.Section)));
            }
        }

        // The file is rejected only when no worksheet had a header; a header with no data rows
        // gives an empty list.
        if (!anyHeader)
        {
            throw new ContactSheetFormatException(
                "Nie znaleziono wiersza nagłówka z kolumną „Nazwisko” w arkuszu.");
        }

        return result;
    }

    private static List<List<string[]>> ReadAllSheets(string filePath, string? password)
    {
        using FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        using IExcelDataReader reader = OpenReader(stream, filePath, password);

        List<List<string[]>> sheets = new();
        // NextResult moves to the next worksheet; each worksheet becomes one grid, including empty
        // ones.
        do
        {
            List<string[]> grid = new();
            while (reader.Read())
            {
                // FieldCount can differ between worksheets, so rows may have different lengths and
                // Cell guards the index.
                int width = reader.FieldCount;
                string[] row = new string[width];
                for (int c = 0; c < width; c++)
                {
                    row[c] = CellToString(reader.GetValue(c));
                }

                grid.Add(row);
            }

            sheets.Add(grid);
        }
        while (reader.NextResult());

        return sheets;
    }

    /// <summary>Opens the workbook, optionally retrying with a password.
    /// Encrypted workbooks surface as decoder exceptions rather than a clean
    /// format error, hence the broad catch plus the retry with the entered
    /// password.</summary>
    private static IExcelDataReader OpenReader(Stream stream, string filePath, string? password)
    {
        try
        {
            return ExcelReaderFactory.CreateReader(stream);
        }
        catch (Exception ex) when (IsPasswordError(ex))
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new ContactSheetPasswordRequiredException(filePath, wrongPassword: false);
            }

            // The first attempt may have consumed part of the stream, so it is rewound before
            // retrying.
            stream.Position = 0;
            try
            {
                // Any failure other than a password error on the retry propagates as is.
                return ExcelReaderFactory.CreateReader(stream, new ExcelReaderConfiguration { Password = password });
            }
            catch (Exception retryEx) when (IsPasswordError(retryEx))
            {
                throw new ContactSheetPasswordRequiredException(filePath, wrongPassword: true);
            }
        }
    }

    /// <summary>True when the failure is about encryption rather than a
    /// corrupt or unsupported file. The concrete exception types are
    /// internal to ExcelDataReader, so the managed type name (of the
    /// exception or any inner one) is the only stable discriminator.</summary>
    private static bool IsPasswordError(Exception ex)
    {
        for (Exception? current = ex; current is not null; current = current.InnerException)
        {
            string typeName = current.GetType().Name;
            if (typeName.Contains("Password", StringComparison.OrdinalIgnoreCase)
                || typeName.Contains("Encrypt", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>Index of the first row holding a "nazwisko" header, or -1.</summary>
    private static int FindHeaderRow(List<string[]> grid)
    {
        // The first cell containing "nazwisko" anywhere wins, so a title line above the header
        // that contains the word would be taken as the header.
        for (int r = 0; r < grid.Count; r++)
        {
            foreach (string cell in grid[r])
            {
                if (DiacriticFolding.Contains(cell, "nazwisko"))
                {
                    return r;
                }
            }
        }

        return -1;
    }

    private readonly record struct ColumnMap(int Name, int Address, int Phone, int Emergency, int Key, int Section);

    /// <summary>Maps column roles by header text; missing headers fall back
    /// to the fixed legacy layout. The emergency column is the first header
    /// containing "kontakt" or "nagl" not taken by another role.</summary>
    private static ColumnMap MapColumns(string[] header)
    {
        int name = -1, address = -1, phone = -1, emergency = -1, key = -1, section = -1;
        for (int c = 0; c < header.Length; c++)
        {
            string h = header[c];
            if (h.Length == 0)
            {
                continue;
            }

            // The else-if chain gives each header cell at most one role, checked in this order;
            // only the first match per role is kept.
            if (name < 0 && DiacriticFolding.Contains(h, "nazwisko"))
            {
                name = c;
            }
            else if (address < 0 && DiacriticFolding.Contains(h, "adres"))
            {
                address = c;
            }
            else if (phone < 0 && DiacriticFolding.Contains(h, "telefon"))
            {
                phone = c;
            }
            else if (key < 0 && DiacriticFolding.Contains(h, "identyfikator"))
            {
                key = c;
            }
            else if (section < 0 && DiacriticFolding.Contains(h, "grupa"))
            {
                section = c;
            }
            else if (emergency < 0 && (DiacriticFolding.Contains(h, "kontakt") || DiacriticFolding.Contains(h, "nagl")))
            {
                emergency = c;
            }
        }

        // Key and section have no fallback and stay -1, which Cell turns into empty strings.
        return new ColumnMap(
            name < 0 ? NameColumnFallback : name,
            address < 0 ? AddressColumnFallback : address,
            phone < 0 ? PhoneColumnFallback : phone,
            emergency < 0 ? EmergencyColumnFallback : emergency,
            key,
            section);
    }

    private static string Cell(string[] row, int index)
    {
        // A negative or out-of-range index reads as an empty cell instead of throwing.
        return index >= 0 && index < row.Length ? row[index] : "";
    }

    /// <summary>Dates are rendered ISO, whole numbers without decimals and
    /// bools as 1/0.</summary>
    private static string CellToString(object? value) => value switch
    {
        null => "",
        string s => s.Trim(),
        double d => d == Math.Floor(d) && !double.IsInfinity(d)
            ? ((long)d).ToString(CultureInfo.InvariantCulture)
            : d.ToString(CultureInfo.InvariantCulture),
        DateTime dt => dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
        bool b => b ? "1" : "0",
        _ => Convert.ToString(value, CultureInfo.InvariantCulture)?.Trim() ?? ""
    };
}
