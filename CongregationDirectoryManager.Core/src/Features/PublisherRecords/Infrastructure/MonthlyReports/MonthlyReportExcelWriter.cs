/*
 * Builds the empty monthly-report workbook with EPPlus for one group and one month, then saves it,
 * encrypted when a password is given. Write runs its steps in a fixed order: the header block in
 * rows 1–2, the table header in row 4, one data row per member from row 5, then formatting and
 * validation, a legend two rows below the table, and finally sheet protection. The table-header
 * step hands back the first data row, and the last data row derived from it drives formatting and
 * legend placement. Only the year cell, the month cell and the data cells in columns 2 to 6 are
 * left unlocked for entry.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

using System.Globalization;
using OfficeOpenXml;
using OfficeOpenXml.DataValidation;
using OfficeOpenXml.DataValidation.Contracts;
using OfficeOpenXml.Style;

/// <summary>
/// Renders the empty monthly-report workbook: header block, member table and legend,
/// one month per file per group, data rows locked except the per-member
/// input cells, lookup column hidden in col 7, sheet protected. When a password is
/// supplied the saved file is encrypted with it.
/// </summary>
public static class MonthlyReportExcelWriter
{
    /// <summary>
    /// Columns 1–6 form the visible table, and borders, merges and the legend all stop at this
    /// column.
    /// </summary>
    private const int LastVisibleCol = 6; // Identyfikator lives hidden in col 7
    /// <summary>
    /// This lookup column carries each member's key and is hidden and left locked.
    /// </summary>
    private const int IdCol = 7;

    static MonthlyReportExcelWriter()
    {
        // EPPlus 4 (LGPL) takes no licence context, so there is nothing to set here.
    }

    public static void Write(string filePath, MonthlyReportFile file, string? password = null)
    {
        using var package = new ExcelPackage();
        var ws = package.Workbook.Worksheets.Add(file.GroupLabel);

        WriteHeaderBlock(ws, file);
        WriteTableHeader(ws, out var firstDataRow);
        WriteDataRows(ws, file, firstDataRow);
        // With 10 members the rows run from 5 to 14, so lastDataRow is 14. With no members it
        // equals the header row, 4.
        var lastDataRow = firstDataRow + file.Rows.Count - 1;
        ApplyFormatting(ws, file, firstDataRow, lastDataRow);
        WriteLegend(ws, lastDataRow);
        ApplyProtection(ws);

        var fileInfo = new FileInfo(filePath);
        // A null or empty password saves an unencrypted file. Any other value saves the package
        // encrypted with it.
        if (string.IsNullOrEmpty(password))
        {
            package.SaveAs(fileInfo);
        }
        else
        {
            package.SaveAs(fileInfo, password);
        }
    }

    private static void WriteHeaderBlock(ExcelWorksheet ws, MonthlyReportFile file)
    {
        ws.Cells[1, 1].Value = file.HeaderTitle;
        ws.Cells[1, 1, 1, LastVisibleCol].Merge = true;
        ws.Cells[1, 1].Style.Font.Bold = true;
        ws.Cells[1, 1].Style.Font.Size = 13;

        ws.Cells[2, 1].Value = MonthlyReportColumns.YearLabel + ":";
        var yearCell = ws.Cells[2, 2];
        // The year is written as invariant-culture text, so the cell holds a string rather than a
        // number.
        yearCell.Value = file.Year.ToString(CultureInfo.InvariantCulture);

        ws.Cells[2, 3].Value = MonthlyReportColumns.MonthLabel + ":";
        // DefaultMonthOrdinal must lie within the range of MonthNames, or the indexer throws.
        ws.Cells[2, 4].Value = MonthlyReportColumns.MonthNames[file.DefaultMonthOrdinal]; // 0-based ordinal
        ws.Cells[2, 1].Style.Font.Bold = true;
        ws.Cells[2, 3].Style.Font.Bold = true;

        // The month cell gets a drop-down of all month names and shows an error on any other text.
        // ApplyFormatting later unlocks it.
        var monthValidation = ws.DataValidations.AddListValidation(ws.Cells[2, 4].Address);
        foreach (var m in MonthlyReportColumns.MonthNames)
        {
            monthValidation.Formula.Values.Add(m);
        }
        monthValidation.ShowErrorMessage = true;
    }

    private static void WriteTableHeader(ExcelWorksheet ws, out int firstDataRow)
    {
        const int HeaderTopRow = 4;

        // Only the visible columns get widths, because column 7 is hidden next.
        var widths = new Dictionary<int, double> { [1] = 32, [2] = 13, [3] = 13, [4] = 8, [5] = 10, [6] = 44 };
        foreach (var (col, width) in widths)
        {
            ws.Column(col).Width = width;
        }

        ws.Column(IdCol).Hidden = true;

        // Identyfikator lives hidden in col 7.
        var columns = new[]
        {
            MonthlyReportColumns.Name,
            MonthlyReportColumns.Participated,
            MonthlyReportColumns.BibleStudies,
            MonthlyReportColumns.AuxiliaryPioneer,
            MonthlyReportColumns.Hours,
            MonthlyReportColumns.Remarks,
            MonthlyReportColumns.Key,
        };

        // Writes all seven headers with the same style, including the hidden key header in column
        // 7.
        for (var c = 0; c < columns.Length; c++)
        {
            var cell = ws.Cells[HeaderTopRow, c + 1];
            cell.Value = columns[c];
            cell.Style.Font.Bold = true;
            cell.Style.WrapText = true;
            cell.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            cell.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
            cell.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.FromArgb(0xE8, 0xEC, 0xF4));
        }

        ws.Row(HeaderTopRow).Height = 30;
        // Row 3 is left blank as a spacer, so data starts at row 5.
        firstDataRow = HeaderTopRow + 1;
    }

    private static void WriteDataRows(ExcelWorksheet ws, MonthlyReportFile file, int firstDataRow)
    {
        for (var i = 0; i < file.Rows.Count; i++)
        {
            var r = firstDataRow + i;
            var member = file.Rows[i];
            ws.Row(r).Height = 22;

            // Regular pioneers get a " [PS]" suffix and a bold name, which the legend explains.
            ws.Cells[r, 1].Value = member.IsRegularPioneer ? member.DisplayName + " [PS]" : member.DisplayName;
            ws.Cells[r, 1].Style.Font.Bold = member.IsRegularPioneer;
            ws.Cells[r, 1].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            ws.Cells[r, IdCol].Value = member.Key;

            // Input columns 2–5 are centred both ways, while the remarks column 6 is centred only
            // vertically.
            for (var c = 2; c <= LastVisibleCol; c++)
            {
                ws.Cells[r, c].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
                if (c < LastVisibleCol)
                {
                    ws.Cells[r, c].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                }
            }
        }
    }

    private static void ApplyFormatting(ExcelWorksheet ws, MonthlyReportFile file, int firstDataRow, int lastDataRow)
    {
        const int HeaderTopRow = 4;

        // The thin grid covers the header and data in columns 1–6 and never touches the hidden key
        // column.
        var bodyRange = ws.Cells[HeaderTopRow, 1, lastDataRow, LastVisibleCol];
        bodyRange.Style.Border.Top.Style = ExcelBorderStyle.Thin;
        bodyRange.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
        bodyRange.Style.Border.Left.Style = ExcelBorderStyle.Thin;
        bodyRange.Style.Border.Right.Style = ExcelBorderStyle.Thin;
        ws.Cells[HeaderTopRow, 1, HeaderTopRow, LastVisibleCol].Style.Border.Bottom.Style = ExcelBorderStyle.Medium;
        // The strict < gives hairlines to every row above the last one, so the last data row keeps
        // its thin bottom border.
        for (var r = firstDataRow; r < lastDataRow; r++)
        {
            ws.Cells[r, 1, r, LastVisibleCol].Style.Border.Bottom.Style = ExcelBorderStyle.Hair;
        }

        // Lock everything editable-by-default, then unlock per-cell after.
        ws.Cells[1, 1, lastDataRow + 8, IdCol].Style.Locked = true;

        // Year and month cells stay editable.
        ws.Cells[2, 2].Style.Locked = false;
        ws.Cells[2, 4].Style.Locked = false;

        // The lock range reaches lastDataRow + 8, past the legend's last line at lastDataRow + 6.
        // Columns 3, 5 and 6 are unlocked here and columns 2 and 4 inside AddYesNoValidation,
        // while columns 1 and 7 stay locked.
        for (var i = 0; i < file.Rows.Count; i++)
        {
            var r = firstDataRow + i;

            foreach (var col in new[] { 3 /* Studia biblijne */, 5 /* Godziny */, 6 /* Uwagi */ })
            {
                ws.Cells[r, col].Style.Locked = false;
            }
        }

        // Participated accepts Tak or Nie. The auxiliary-pioneer column offers only Tak, so it is
        // either Tak or blank.
        AddYesNoValidation(ws, 2, new[] { MonthlyReportColumns.Yes, MonthlyReportColumns.No }, firstDataRow, lastDataRow);
        AddYesNoValidation(ws, 4, new[] { MonthlyReportColumns.Yes }, firstDataRow, lastDataRow);

        // Bible studies and hours take whole numbers of 0 or more, or blank, and any other value
        // shows a Polish error message.
        foreach (var col in new[] { 3, 5 })
        {
            var intValidation = ws.DataValidations.AddIntegerValidation(
                ExcelCellBase.GetAddress(firstDataRow, col, lastDataRow, col));
            intValidation.Operator = ExcelDataValidationOperator.greaterThanOrEqual;
            intValidation.Formula.Value = 0;
            intValidation.AllowBlank = true;
            intValidation.ShowErrorMessage = true;
            intValidation.ErrorTitle = "Nieprawidłowa wartość";
            intValidation.Error = "Wpisz liczbę całkowitą (≥ 0) albo zostaw puste.";
        }
    }

    /// <summary>
    /// Unlocks the column's data cells and attaches a list drop-down over the same range. Blanks
    /// are allowed, and any other text is rejected with a message.
    /// </summary>
    private static void AddYesNoValidation(
        ExcelWorksheet ws, int col, string[] options, int firstDataRow, int lastDataRow)
    {
        for (var r = firstDataRow; r <= lastDataRow; r++)
        {
            ws.Cells[r, col].Style.Locked = false;
        }

        var validation = ws.DataValidations.AddListValidation(
            ExcelCellBase.GetAddress(firstDataRow, col, lastDataRow, col));
        foreach (var option in options)
        {
            validation.Formula.Values.Add(option);
        }

        validation.AllowBlank = true;
        validation.ShowErrorMessage = true;
        validation.ErrorTitle = "Nieprawidłowa wartość";
        validation.Error = "Wybierz wartość z listy.";
    }

    private static void WriteLegend(ExcelWorksheet ws, int lastDataRow)
    {
        // One blank row separates the table from the legend, so with lastDataRow 14 the legend
        // fills rows 16–20.
        var legendRow = lastDataRow + 2;
        var lines = new[]
        {
            "Legenda:",
            "Uczestniczył: TAK — uczestniczył w służbie; NIE — brak sprawozdania.",
            "P.P.: pionier pomocniczy.",
            "Godziny: tylko pionierzy i pionierzy pomocniczy.",
            "[PS] przy pogrubionym nazwisku: pionier stały.",
        };

        for (var i = 0; i < lines.Length; i++)
        {
            var row = legendRow + i;
            ws.Cells[row, 1].Value = lines[i];
            ws.Cells[row, 1, row, LastVisibleCol].Merge = true;
            ws.Cells[row, 1].Style.Font.Size = 9;
            // The first line is the bold title, and the rest are italic explanations.
            ws.Cells[row, 1].Style.Font.Italic = i > 0;
            ws.Cells[row, 1].Style.Font.Bold = i == 0;
        }
    }

    private static void ApplyProtection(ExcelWorksheet ws)
    {
        // Once protection is on, locked cells become read-only, though users may still select any
        // cell, sort and use AutoFilter. No sheet password is set here.
        ws.View.ShowGridLines = false;
        ws.Protection.IsProtected = true;
        ws.Protection.AllowSelectLockedCells = true;
        ws.Protection.AllowSelectUnlockedCells = true;
        ws.Protection.AllowSort = true;
        ws.Protection.AllowAutoFilter = true;
    }
}
