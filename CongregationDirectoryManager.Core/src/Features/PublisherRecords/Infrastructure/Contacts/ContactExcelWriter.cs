using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// Renders <see cref="ContactExportSheet"/>s to a single .xlsx workbook with EPPlus: one worksheet
/// per sheet, bold header row, autofilter, pinned header, autofit columns. An optional password
/// encrypts the whole file.
/// </summary>
internal static class ContactExcelWriter
{
    static ContactExcelWriter()
    {
        // EPPlus 4 (LGPL) takes no licence context, so there is nothing to set here.
    }

    public static void Write(
        string filePath,
        IReadOnlyList<ContactExportSheet> sheets,
        string password,
        bool grouped = false)
    {
        using var package = new ExcelPackage();

        foreach (var sheet in sheets)
        {
            WriteSheet(package, sheet, grouped);
        }

        var file = new FileInfo(filePath);

        // With a null or empty password the file is saved unencrypted.
        if (!string.IsNullOrEmpty(password))
        {
            package.SaveAs(file, password);
        }
        else
        {
            package.SaveAs(file);
        }
    }

    private static void WriteSheet(ExcelPackage package, ContactExportSheet sheet, bool grouped)
    {
        var worksheet = package.Workbook.Worksheets.Add(sheet.Title);

        // Columns A–D hold the contact data; an optional group column follows, and the last
        // column is the hidden identifier used to match rows back to people.
        worksheet.Cells[1, 1].Value = "Nazwisko i Imię";
        worksheet.Cells[1, 2].Value = "Adres";
        worksheet.Cells[1, 3].Value = "Telefon";
        worksheet.Cells[1, 4].Value = "Kontakt w razie nagłego zdarzenia";

        if (grouped)
        {
            worksheet.Cells[1, 5].Value = "Grupa";
        }

        // With grouping on, the columns run A–D, then Grupa in E, then the key in F. Without
        // grouping, the key sits in E and groupColumn is 0, which is never written.
        int groupColumn = grouped ? 5 : 0;
        int keyColumn = grouped ? 6 : 5;
        int lastColumn = grouped ? 5 : 4;
        worksheet.Cells[1, keyColumn].Value = "Identyfikator — nie edytować";

        using (var header = worksheet.Cells[1, 1, 1, keyColumn])
        {
            header.Style.Font.Bold = true;
        }

        // The filter stops at the last visible column, so the hidden identifier is left out of the
        // filter range.
        worksheet.Cells[1, 1, 1, lastColumn].AutoFilter = true;

        int row = 2;
        foreach (var block in sheet.Blocks)
        {
            foreach (var entry in block.Rows)
            {
                worksheet.Cells[row, 1].Value = entry.Name;
                worksheet.Cells[row, 2].Value = entry.Address;
                // Keep phone numbers as text so Excel does not reinterpret them.
                worksheet.Cells[row, 3].Style.Numberformat.Format = "@";
                worksheet.Cells[row, 3].Value = entry.Phone;
                worksheet.Cells[row, 4].Value = entry.Emergency;

                if (grouped)
                {
                    // Rows from a block with no heading use the sheet title as their group name.
                    worksheet.Cells[row, groupColumn].Value = block.Heading ?? sheet.Title;
                }

                worksheet.Cells[row, keyColumn].Value = entry.Key;
                row++;
            }
        }

        int lastRow = row - 1;

        worksheet.View.FreezePanes(2, 1);
        // Widths are clamped between 8 and 80 characters, so long addresses do not stretch a
        // column without limit.
        worksheet.Cells[worksheet.Dimension.Address].AutoFitColumns(8d, 80d);
        worksheet.Column(keyColumn).Hidden = true;

        HardenAgainstEditing(worksheet, lastRow, keyColumn);

        worksheet.Cells[1, 1].AddComment(
            "Edytuj tylko kolumny Adres, Telefon i Kontakt w razie nagłego zdarzenia. " +
            "Nie zmieniaj nagłówków, kolumny Nazwisko i Imię ani Identyfikator " +
            "— inaczej dane mogą nie wczytać się z powrotem.",
            "Congregation Directory Manager");
    }

    /// <summary>
    /// Locks the table and reopens only the address, phone and emergency contact cells, then
    /// protects the sheet without a password while still allowing selection, sorting and filtering.
    /// </summary>
    private static void HardenAgainstEditing(ExcelWorksheet worksheet, int lastRow, int keyColumn)
    {
        // Every cell in the table, header and hidden identifier included, is locked before the
        // editable block is reopened. Sheet protection only blocks edits to locked cells, so this
        // is the layer the protection relies on.
        worksheet.Cells[1, 1, lastRow, keyColumn].Style.Locked = true;

        // An empty sheet has only the header, so lastRow is 1. The guard stops the unlock range
        // from pointing at row 2 while it ends at row 1.
        if (lastRow >= 2)
        {
            // This reopens columns B to D on data rows only. The name, group and identifier
            // columns stay locked.
            worksheet.Cells[2, 2, lastRow, 4].Style.Locked = false;
        }

        worksheet.Protection.IsProtected = true;
        worksheet.Protection.AllowSelectLockedCells = true;
        worksheet.Protection.AllowSelectUnlockedCells = true;

        // Sorting and filtering only change the displayed order; the AutoFilter above needs them.
        worksheet.Protection.AllowSort = true;
        worksheet.Protection.AllowAutoFilter = true;
    }
}
