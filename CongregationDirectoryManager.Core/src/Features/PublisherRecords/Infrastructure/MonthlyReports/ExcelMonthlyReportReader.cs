/*
 * Turns the first worksheet of a legacy .xls or .xlsx monthly report into MonthlyReportSheetData
 * that holds raw cell strings. Read opens the workbook through OpenReader, which retries with the
 * password only after an encryption error. ReadFirstSheet then copies every row into a list of
 * trimmed strings. On that grid, FindHeaderRow locates the header row, MapColumns turns it into
 * column indexes, and the rows above it supply the year, month and group label. Data rows follow
 * the header up to the first row whose name and key cells are both empty.
 */
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using CongregationDirectoryManager.Core.Shared;
using ExcelDataReader;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>
/// Czyta surowe komórki ze starszych raportów miesięcznych .xls/.xlsx (tylko odczyt)
/// wyłącznie za pomocą
/// <a href="https://github.com/ExcelDataReader/ExcelDataReader">ExcelDataReader</a>a — bez
/// Microsoft.Office.Interop.Excel i bez plików tymczasowych. Odpowiedzialność kończy się na
/// <see cref="MonthlyReportSheetData"/> z surowymi komórkami.
/// </summary>
public sealed class ExcelMonthlyReportReader
{
    static ExcelMonthlyReportReader()
    {
        // Legacy .xls files store text in Windows code pages, which .NET Core decodes only after
        // this provider is registered; the static constructor does this once, before the first
        // Read.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <param name="filePath">Plik raportu (.xls lub .xlsx).</param>
    /// <param name="password">Hasło do pliku. Brak -> jawny wyjątek, nie cicha próba.</param>
    /// <exception cref="MonthlyReportPasswordRequiredException">Plik chroniony, hasło nie podane albo błędne.</exception>
    /// <exception cref="MonthlyReportFormatException">Pusty arkusz albo brak nagłówka „Nazwisko”.</exception>
    public MonthlyReportSheetData Read(string filePath, string? password = null)
    {
        // Null, empty or whitespace paths fail here, before any file is opened.
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);

        var grid = ReadFirstSheet(filePath, password);
        if (grid.Count == 0)
        {
            throw new MonthlyReportFormatException($"Pusty arkusz: {Path.GetFileName(filePath)}");
        }

        var headerIndex = FindHeaderRow(grid);
        if (headerIndex < 0)
        {
            throw new MonthlyReportFormatException($"Nie znaleziono nagłówka „Nazwisko” w pliku: {Path.GetFileName(filePath)}");
        }

        var header = MapColumns(grid[headerIndex]);

        var year = ParseYear(FindLabeledValue(grid, headerIndex, "rok"));
        var monthOrdinal = MonthlyReportColumns.ParseMonthOrdinal(FindLabeledValue(grid, headerIndex, "miesiac"));
        var groupLabel = ExtractGroupLabel(grid, headerIndex);

        var rows = new List<RawMonthlyReportRow>();
        for (var i = headerIndex + 1; i < grid.Count; i++)
        {
            var row = grid[i];
            var name = Cell(row, header.Name);
            var key = Cell(row, header.Key);

            // The first row with both name and key blank ends the table, so anything after such a
            // gap, such as totals or notes, is never read.
            if (name.Length == 0 && key.Length == 0)
            {
                break;
            }

            // A row whose name cell contains the header word again is a repeated header; it is
            // skipped without ending the table.
            if (DiacriticFolding.Contains(name, "nazwisko"))
            {
                continue;
            }

            var legacyVacation = Cell(row, header.LegacyVacation);
            var legacyIllness = Cell(row, header.LegacyIllness);
            var legacyOtherActivity = Cell(row, header.LegacyOtherActivity);
            // A row counts as carrying legacy fields when illness or vacation is affirmative per
            // MonthlyReportColumns.IsAffirmative, or when the other-activity cell holds any text
            // at all.
            var legacyMarked = MonthlyReportColumns.IsAffirmative(legacyIllness)
                || MonthlyReportColumns.IsAffirmative(legacyVacation)
                || legacyOtherActivity.Length > 0;

            // RowNumber is i + 1, the 1-based position in the grid, whose first entry is the first
            // row the reader returned.
            rows.Add(new RawMonthlyReportRow(
                RowNumber: i + 1,
                Key: key,
                DisplayName: StripPioneerMarker(name),
                Participated: Cell(row, header.Participated),
                BibleStudies: Cell(row, header.BibleStudies),
                AuxiliaryPioneer: Cell(row, header.AuxiliaryPioneer),
                Hours: Cell(row, header.Hours),
                Remarks: Cell(row, header.Remarks),
                HasLegacyFields: legacyMarked));
        }

        // Only the file name, not the full path, goes into the result; year is null when its label
        // or value is missing or not a number.
        return new MonthlyReportSheetData(Path.GetFileName(filePath), year, monthOrdinal, groupLabel, rows);
    }

    private static List<string[]> ReadFirstSheet(string filePath, string? password)
    {
        // FileShare.ReadWrite allows opening a workbook that another program still holds open for
        // writing.
        using var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        using var reader = OpenReader(stream, filePath, password);

        var grid = new List<string[]>();
        // Only the first result set is read: NextResult is never called, so later worksheets are
        // ignored.
        while (reader.Read())
        {
            var width = reader.FieldCount;
            var cells = new string[width];
            for (var c = 0; c < width; c++)
            {
                cells[c] = CellToString(reader.GetValue(c));
            }

            grid.Add(cells);
        }

        return grid;
    }

    private static IExcelDataReader OpenReader(Stream stream, string filePath, string? password)
    {
        try
        {
            // The first attempt is always made without a password, so an unprotected file opens
            // even when a password was supplied.
            return ExcelReaderFactory.CreateReader(stream);
        }
        catch (Exception ex) when (IsPasswordError(ex))
        {
            // A protected file with no password becomes MonthlyReportPasswordRequiredException
            // with wrongPassword false, so the caller can ask for one.
            if (string.IsNullOrEmpty(password))
            {
                throw new MonthlyReportPasswordRequiredException(filePath, wrongPassword: false);
            }

            // The failed attempt has already read from the stream, so it is rewound before the
            // second CreateReader.
            stream.Position = 0;
            try
            {
                return ExcelReaderFactory.CreateReader(stream, new ExcelReaderConfiguration { Password = password });
            }
            catch (Exception wrong) when (IsPasswordError(wrong))
            {
                // An encryption error even with a password supplied means the password was wrong;
                // other exceptions from either attempt propagate unchanged.
                throw new MonthlyReportPasswordRequiredException(filePath, wrongPassword: true);
            }
        }
    }

    /// <summary>
    /// Błąd hasła rozpoznajemy po nazwie typu wyjątku (także wyjątków wewnętrznych): nazwa zawiera
    /// „Password” albo „Encrypt”. Ta decyzja zostaje w jednym miejscu, do ewentualnej zmiany bez
    /// dotykania wołających.
    /// </summary>
    private static bool IsPasswordError(Exception ex)
    {
        for (Exception? current = ex; current is not null; current = current.InnerException)
        {
            var name = current.GetType().Name;
            if (name.Contains("Password", StringComparison.OrdinalIgnoreCase)
                || name.Contains("Encrypt", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    private static int FindHeaderRow(List<string[]> grid)
    {
        // Scans top to bottom and returns the first row with any cell containing "nazwisko", so a
        // title above the table mentioning that word would be taken as the header; returns -1 when
        // none matches.
        for (var r = 0; r < grid.Count; r++)
        {
            foreach (var cell in grid[r])
            {
                if (DiacriticFolding.Contains(cell, "nazwisko"))
                {
                    return r;
                }
            }
        }

        return -1;
    }

    private static string FindLabeledValue(List<string[]> grid, int headerIndex, string foldedLabel)
    {
        // Only rows above the header are searched. For a label cell such as "Rok:", the value is
        // the first non-empty cell to its right in the same row. A label with nothing after it is
        // passed over and the search goes on. Returns an empty string when no value is found.
        for (var r = 0; r < headerIndex; r++)
        {
            var row = grid[r];
            for (var c = 0; c < row.Length; c++)
            {
                if (!DiacriticFolding.Contains(row[c], foldedLabel))
                {
                    continue;
                }

                for (var right = c + 1; right < row.Length; right++)
                {
                    if (row[right].Length > 0)
                    {
                        return row[right];
                    }
                }
            }
        }

        return "";
    }

    private static string ExtractGroupLabel(List<string[]> grid, int headerIndex)
    {
        // Takes the first non-empty cell above the header, whatever it holds, and cuts it at the
        // first em dash or parenthesis found after position 0; for example "Grupa 3 — wrzesień"
        // and "Grupa 3 (stara)" both become "Grupa 3".
        for (var r = 0; r < headerIndex; r++)
        {
            foreach (var cell in grid[r])
            {
                if (cell.Length == 0)
                {
                    continue;
                }

                var text = cell;
                var dash = text.IndexOf('—');
                if (dash > 0)
                {
                    text = text[..dash];
                }

                var paren = text.IndexOf('(');
                if (paren > 0)
                {
                    text = text[..paren];
                }

                return text.Trim();
            }
        }

        return "";
    }

    /// <summary>
    /// Invariant integer parse after trimming; empty or non-numeric text, such as the empty string
    /// FindLabeledValue returns when no label is found, gives null instead of an exception.
    /// </summary>
    private static int? ParseYear(string text) =>
        int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var year) ? year : null;

    /// <summary>
    /// Każda komórka nagłówka trafia do najwyżej jednej kolumny, pierwsze trafienie wygrywa;
    /// „p.p” sprawdzamy na samym końcu.
    /// </summary>
    private static ColumnMap MapColumns(string[] header)
    {
        var name = -1;
        var participated = -1;
        var bibleStudies = -1;
        var auxiliaryPioneer = -1;
        var hours = -1;
        var legacyIllness = -1;
        var legacyVacation = -1;
        var legacyOtherActivity = -1;
        var remarks = -1;
        var key = -1;

        // Checks run in a fixed order for each cell, so a cell containing both "studia" and
        // "godzin" becomes BibleStudies. Once a slot is filled, a later cell with the same word
        // falls through to the following checks. Columns that nothing matches stay -1.
        for (var i = 0; i < header.Length; i++)
        {
            var cell = header[i];
            if (cell.Length == 0)
            {
                continue;
            }

            if (name < 0 && DiacriticFolding.Contains(cell, "nazwisko"))
            {
                name = i;
            }
            else if (bibleStudies < 0 && DiacriticFolding.Contains(cell, "studia"))
            {
                bibleStudies = i;
            }
            else if (participated < 0 && DiacriticFolding.Contains(cell, "uczestnicz"))
            {
                participated = i;
            }
            else if (hours < 0 && DiacriticFolding.Contains(cell, "godzin"))
            {
                hours = i;
            }
            else if (legacyIllness < 0 && DiacriticFolding.Contains(cell, "choroba"))
            {
                legacyIllness = i;
            }
            else if (legacyVacation < 0 && DiacriticFolding.Contains(cell, "urlop"))
            {
                legacyVacation = i;
            }
            else if (legacyOtherActivity < 0 && DiacriticFolding.Contains(cell, "inna"))
            {
                legacyOtherActivity = i;
            }
            else if (remarks < 0 && DiacriticFolding.Contains(cell, "uwag"))
            {
                remarks = i;
            }
            else if (key < 0 && DiacriticFolding.Contains(cell, "identyfikator"))
            {
                key = i;
            }
            else if (auxiliaryPioneer < 0 && DiacriticFolding.Contains(cell, "p.p"))
            {
                auxiliaryPioneer = i;
            }
        }

        return new ColumnMap(
            Name: name,
            Participated: participated,
            BibleStudies: bibleStudies,
            AuxiliaryPioneer: auxiliaryPioneer,
            Hours: hours,
            LegacyIllness: legacyIllness,
            LegacyVacation: legacyVacation,
            LegacyOtherActivity: legacyOtherActivity,
            Remarks: remarks,
            Key: key);
    }

    /// <summary>
    /// Returns an empty string for unmapped columns (-1) and for indexes beyond the end of a short
    /// row.
    /// </summary>
    private static string Cell(string[] row, int index) => index < 0 || index >= row.Length ? "" : row[index];

    /// <summary>
    /// Zdejmuje z komórki nazwiska sufiks " [PS]" oznaczający pioniera. Znacznik zdejmujemy tu,
    /// przy odczycie — dalsze warstwy już o nim nie wiedzą.
    /// </summary>
    private static string StripPioneerMarker(string name) =>
        name.EndsWith(" [PS]", StringComparison.Ordinal) ? name[..^" [PS]".Length].TrimEnd() : name;

    /// <summary>
    /// Whole doubles become integer text, so 5.0 gives "5" while 2.5 gives "2.5", and infinities
    /// skip the long cast. Dates use yyyy-MM-dd. True becomes "Tak" and false an empty string, so
    /// false reads like an empty cell.
    /// </summary>
    private static string CellToString(object? value) => value switch
    {
        null => "",
        string text => text.Trim(),
        double number => number == Math.Floor(number) && !double.IsInfinity(number)
            ? ((long)number).ToString(CultureInfo.InvariantCulture)
            : number.ToString(CultureInfo.InvariantCulture),
        DateTime date => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
        bool flag => flag ? "Tak" : "",
        _ => Convert.ToString(value, CultureInfo.InvariantCulture)?.Trim() ?? ""
    };

    /// <summary>
    /// Column indexes in the header row, -1 for a column that was not found.
    /// </summary>
    private readonly record struct ColumnMap(
        int Name,
        int Participated,
        int BibleStudies,
        int AuxiliaryPioneer,
        int Hours,
        int LegacyIllness,
        int LegacyVacation,
        int LegacyOtherActivity,
        int Remarks,
        int Key);
}
