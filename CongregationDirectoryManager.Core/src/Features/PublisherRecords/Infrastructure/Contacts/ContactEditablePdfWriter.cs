/*
 * Writes contact sheets to a fillable A4 PDF in which each person's name is printed as fixed text
 * and the address, phone and emergency contact cells are editable text fields. Write lays out
 * pages, table headers, section bands and rows with PdfSharp, recording a FieldSpec for every
 * field as it draws. Only after all drawing is done does BuildAcroForm turn those specs into
 * widget annotations and the document's form dictionary. Optional password protection follows,
 * then the file is saved. Pagination state lives in locals shared by Write's nested functions, and
 * rows are numbered across all sheets so every field name is distinct.
 */
using JwPdfManagement.Pdf;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Security;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

public static class ContactEditablePdfWriter
{
    /// <summary>
    /// Page geometry in points. HeadH fits two header lines of HeadLineH, and row heights are kept
    /// between MinRowH and MaxRowH in steps of LineH.
    /// </summary>
    private const double Left = 28;
    private const double Right = 28;
    private const double TopMargin = 26;
    private const double BottomMargin = 26;
    private const double HeadH = 26;
    private const double HeadLineH = 9;
    private const double SectionH = 17;
    private const double MinRowH = 26;
    private const double MaxRowH = 110;
    private const double LineH = 10;

    /// <summary>
    /// Runs once before the class is first used, so the font resolver is installed before Write
    /// creates any XFont.
    /// </summary>
    static ContactEditablePdfWriter()
    {
        PdfFontResolverInstaller.EnsureInstalled();
    }

    public static void Write(string filePath, IReadOnlyList<ContactExportSheet> sheets, string password)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);
        ArgumentNullException.ThrowIfNull(sheets);

        // The column widths add up to 539, which is A4's 595-point width minus the two 28-point
        // side margins.
        var columns = BuildColumns();
        var doc = new PdfSharp.Pdf.PdfDocument();

        doc.Info.Title = CongregationDirectoryManager.Core.Localization.Strings.ContactPdfHeadingActive;

        var titleFont = new XFont("Arial", 13, XFontStyleEx.Bold);
        var subtitleFont = new XFont("Arial", 8, XFontStyleEx.Regular);
        var headFont = new XFont("Arial", 7.5, XFontStyleEx.Bold);
        var bodyFont = new XFont("Arial", 8, XFontStyleEx.Regular);
        var sectionFont = new XFont("Arial", 8.5, XFontStyleEx.Bold);
        var sectionInactiveFont = new XFont("Arial", 8.5, XFontStyleEx.BoldItalic);
        var pageFont = new XFont("Arial", 8, XFontStyleEx.Italic);
        var grid = XColor.FromArgb(187, 187, 187);
        var headBg = XColor.FromArgb(0xE8, 0xEC, 0xF4);
        var lockBg = XColor.FromArgb(242, 242, 242);
        var sectionBg = XColor.FromArgb(0xDC, 0xDC, 0xDC);
        var sectionInactiveBg = XColor.FromArgb(245, 245, 245);
        var specs = new List<FieldSpec>();

        // Pagination state shared by the nested functions. StartPage resets y and gfx, and the row
        // loop reads them to decide when to break the page.
        PdfPage? page = null;
        XGraphics? gfx = null;
        double y = 0;
        double pageWidth = 0, pageHeight = 0;
        int pageNumber = 0;
        // currentHeading and currentInactive remember the open section so that a page break can
        // repeat its band marked as continued.
        var pageTitle = CongregationDirectoryManager.Core.Localization.Strings.ContactPdfHeadingActive;
        string? currentHeading = null;
        bool currentInactive = false;
        // rowNumber is never reset between sheets, so field names stay unique across the whole
        // document.
        int rowNumber = 0;
        bool hasRows = false;

        // Disposes the previous page's graphics before opening a new page, because every draw call
        // goes through the single gfx variable. It then draws the title, fill hint and page number
        // and leaves y below the table header. On that page y is TopMargin + 56, or 82.
        void StartPage()
        {
            gfx?.Dispose();
            page = doc.AddPage();
            page.Size = PageSize.A4;
            page.Orientation = PageOrientation.Portrait;
            gfx = XGraphics.FromPdfPage(page);
            pageWidth = page.Width.Point;
            pageHeight = page.Height.Point;
            gfx.DrawString(pageTitle, titleFont, XBrushes.Black, Left, TopMargin + 8);
            gfx.DrawString(CongregationDirectoryManager.Core.Localization.Strings.ContactPdfFillHint, subtitleFont, new XSolidBrush(grid), Left, TopMargin + 21);
            gfx.DrawString(string.Format(System.Globalization.CultureInfo.CurrentCulture, CongregationDirectoryManager.Core.Localization.Strings.ContactPdfPageNumberFormat, ++pageNumber), pageFont, new XSolidBrush(grid), new XRect(Left, TopMargin, pageWidth - Left - Right, 12), XStringFormats.TopRight);
            y = TopMargin + 30;
            DrawTableHeader();
            if (currentHeading is not null) DrawSectionBand(currentHeading, currentInactive, continued: true);
        }

        void DrawTableHeader()
        {
            double x = Left;
            foreach (var column in columns)
            {
                var rect = new XRect(x, y, column.Width, HeadH);
                gfx!.DrawRectangle(new XSolidBrush(headBg), rect);
                gfx.DrawRectangle(new XPen(grid, 0.6), rect);
                // Two 9-point lines fill the 26-point header. A label that wraps to three or more
                // lines keeps its first line, and the rest is joined and truncated with an
                // ellipsis into the second.
                var lines = WrapText(gfx, column.Label, headFont, column.Width - 6);
                if (lines.Count > 2)
                    lines = [lines[0], Truncate(gfx, string.Join(' ', lines.Skip(1)), headFont, column.Width - 6)];
                var textH = lines.Count * HeadLineH;
                // Centres the header text block vertically. For example, one line gives (26 - 9) /
                // 2 = 8.5 points of space above it.
                var startY = y + (HeadH - textH) / 2;
                for (int i = 0; i < lines.Count; i++)
                    gfx.DrawString(lines[i], headFont, XBrushes.Black,
                        new XRect(x + 3, startY + i * HeadLineH, column.Width - 6, HeadLineH), XStringFormats.Center);
                x += column.Width;
            }
            y += HeadH;
        }

        void DrawSectionBand(string heading, bool inactive, bool continued)
        {
            double tableWidth = TableWidth(columns);
            var rect = new XRect(Left, y, tableWidth, SectionH);
            gfx!.DrawRectangle(new XSolidBrush(inactive ? sectionInactiveBg : sectionBg), rect);
            gfx.DrawRectangle(new XPen(grid, 0.5), rect);
            // When the band is repeated on a new page, the localized continued suffix is added and
            // the text is cut to the table width minus LineH.
            string text = continued ? heading + " " + CongregationDirectoryManager.Core.Localization.Strings.ContactPdfContinuedSuffix : heading;
            gfx.DrawString(Truncate(gfx, text, sectionFont, tableWidth - LineH), inactive ? sectionInactiveFont : sectionFont, XBrushes.Black,
                new XRect(Left + 5, y, tableWidth - LineH, SectionH), XStringFormats.CenterLeft);
            y += SectionH;
        }

        try
        {
            foreach (var sheet in sheets)
            {
                // Every sheet begins on a fresh page whose title comes from PageHeading, and no
                // section is carried over from the previous sheet.
                pageTitle = PageHeading(sheet.Title);
                currentHeading = null;
                currentInactive = false;
                StartPage();
                foreach (var block in sheet.Blocks)
                {
                    if (block.Heading is not null)
                    {
                        // Clears the heading before a possible page break. Otherwise StartPage
                        // would draw a continued band for a section that is about to be drawn
                        // fresh.
                        currentHeading = null;
                        // Breaks the page early if the band and at least one minimum-height row
                        // would not both fit, so a heading is not left alone at the bottom of a
                        // page.
                        if (y + SectionH + HeadH > pageHeight - BottomMargin) StartPage();
                        currentHeading = block.Heading;
                        currentInactive = block.IsInactive;
                        DrawSectionBand(block.Heading, block.IsInactive, continued: false);
                    }
                    foreach (var row in block.Rows)
                    {
                        // Rows in blocks without a heading take the sheet title as their section
                        // value.
                        var formRow = ToFormRow(row, block.Heading ?? sheet.Title);
                        double height = RowHeight(gfx!, formRow, bodyFont, columns);
                        // The y > 82 check stops a page break when only the header is on the page.
                        // This keeps a row from leaving a page empty.
                        if (y + height > pageHeight - BottomMargin && y > TopMargin + 56)
                            StartPage();
                        rowNumber++;
                        DrawRow(gfx!, page!, formRow, rowNumber, y, height, specs, bodyFont, grid, lockBg, columns);
                        y += height;
                        hasRows = true;
                    }
                }
            }

            // pageNumber is still 0 only when there are no sheets. In that case one page is
            // started so the document has a page for the note and the marker field.
            if (pageNumber == 0) StartPage();

            if (!hasRows)
                gfx!.DrawString(CongregationDirectoryManager.Core.Localization.Strings.ContactPdfEmptyNote, bodyFont, new XSolidBrush(grid), Left, y + 14);

            // Adds a document-level marker field with the value "1" on the first page, in addition
            // to the per-row fields.
            specs.Add(FieldSpec.HiddenText(doc.Pages[0], "cdmContactForm",
                ToPdf(gfx!, new XRect(Left, TopMargin, 1, 1)), "1"));

            // All drawing must be finished before the form is built. The form is built before
            // encryption is applied and the file is saved.
            gfx!.Dispose();
            BuildAcroForm(doc, specs);
            ApplyOptionalSecurity(doc, password);
            doc.Save(filePath);
        }
        finally
        {
            doc?.Dispose();
        }
    }

    /// <summary>
    /// Splits the single emergency text into a name and a phone. When the parser returns null, both
    /// become empty strings.
    /// </summary>
    private static FormRow ToFormRow(ContactExportRow row, string section)
    {
        var emergency = EmergencyContactParser.Parse(row.Emergency);
        return new FormRow(row.Key, row.Name, row.Address, row.Phone, emergency?.Name ?? "", emergency?.Phone ?? "", section);
    }

    /// <summary>
    /// Only the name column is locked, so it is drawn as shaded static text. The other columns
    /// become form fields named by their suffix. A locked column has no suffix, and DrawRow reads
    /// Suffix only for unlocked columns.
    /// </summary>
    private static Col[] BuildColumns() =>
        [
            new(CongregationDirectoryManager.Core.Localization.Strings.ContactPdfColumnName, 112, true, null, r => r.Name),
            new(CongregationDirectoryManager.Core.Localization.Strings.ContactPdfColumnAddress, 160, false, "address", r => r.Address, Multiline: true),
            new(CongregationDirectoryManager.Core.Localization.Strings.ContactPdfColumnPhone, 84, false, "phone", r => r.Phone),
            new(CongregationDirectoryManager.Core.Localization.Strings.ContactPdfColumnEmergencyName, 100, false, "emergencyName", r => r.EmergencyName, Tooltip: CongregationDirectoryManager.Core.Localization.Strings.ContactPdfEmergencyNameTooltip),
            new(CongregationDirectoryManager.Core.Localization.Strings.ContactPdfColumnEmergencyPhone, 83, false, "emergencyPhone", r => r.EmergencyPhone, Tooltip: CongregationDirectoryManager.Core.Localization.Strings.ContactPdfEmergencyPhoneTooltip)
        ];

    private static double TableWidth(Col[] columns)
    {
        double width = 0; foreach (var column in columns) width += column.Width; return width;
    }

    /// <summary>
    /// The two known sheet titles map to localized headings, and any other title is used as it is.
    /// </summary>
    private static string PageHeading(string sheetTitle) => sheetTitle switch
    {
        "Kontakty" => CongregationDirectoryManager.Core.Localization.Strings.ContactPdfHeadingActive,
        "Nieczynni" => CongregationDirectoryManager.Core.Localization.Strings.ContactPdfHeadingInactive,
        _ => sheetTitle
    };

    /// <summary>
    /// Counts wrapped lines only for the locked and multiline columns, adds one spare LineH, and
    /// clamps the result. For example, 1 line gives 20, clamped to 26; 3 lines give 40; 12 lines
    /// give 130, clamped to 110.
    /// </summary>
    private static double RowHeight(XGraphics gfx, FormRow row, XFont font, Col[] columns)
    {
        int lines = 1;
        foreach (var column in columns)
            if (column.Locked || column.Multiline)
                lines = Math.Max(lines, WrapText(gfx, column.Value(row), font, column.Width - 8).Count);
        return Math.Clamp(lines * LineH + LineH, MinRowH, MaxRowH);
    }

    /// <summary>
    /// Draws one row and records its fields. A locked cell is filled with grey and its text is
    /// drawn directly. Any other cell gets only a border and a text field inset by Pad.
    /// </summary>
    private static void DrawRow(XGraphics gfx, PdfPage page, FormRow row, int rowNumber, double top, double rowHeight,
        List<FieldSpec> specs, XFont bodyFont, XColor grid, XColor lockBg, Col[] columns)
    {
        double x = Left;
        foreach (var column in columns)
        {
            var cell = new XRect(x, top, column.Width, rowHeight);
            if (column.Locked)
            {
                gfx.DrawRectangle(new XSolidBrush(lockBg), cell);
                gfx.DrawRectangle(new XPen(grid, 0.5), cell);
                var textRect = new XRect(x + 4, top, column.Width - 8, rowHeight);
                var lines = WrapText(gfx, column.Value(row), bodyFont, textRect.Width);
                DrawWrappedCentered(gfx, lines, bodyFont, textRect);
            }
            else
            {
                gfx.DrawRectangle(new XPen(grid, 0.5), cell);
                specs.Add(FieldSpec.Text(page, ContactPdfFormFields.RowField(rowNumber, column.Suffix!), ToPdf(gfx, Pad(cell)), column.Value(row), column.Multiline, column.Tooltip));
            }
            x += column.Width;
        }
        // Three hidden read-only fields store the row key, name and section. Their 2-point boxes
        // are offset by 2 points so they do not overlap.
        specs.Add(FieldSpec.HiddenText(page, ContactPdfFormFields.RowField(rowNumber, "id"), ToPdf(gfx, new XRect(Left, top, 2, 2)), row.Key));
        specs.Add(FieldSpec.HiddenText(page, ContactPdfFormFields.RowField(rowNumber, "name"), ToPdf(gfx, new XRect(Left + 2, top, 2, 2)), row.Name));
        specs.Add(FieldSpec.HiddenText(page, ContactPdfFormFields.RowField(rowNumber, "section"), ToPdf(gfx, new XRect(Left + 4, top, 2, 2)), row.Section));
    }

    /// <summary>
    /// Wraps text greedily by spaces within each '\n'-separated paragraph. Blank paragraphs are
    /// kept as empty lines. Blank input returns a single empty line, so callers always count at
    /// least one line.
    /// </summary>
    private static List<string> WrapText(XGraphics gfx, string text, XFont font, double maxWidth)
    {
        var lines = new List<string>();
        if (string.IsNullOrWhiteSpace(text)) return [""];
        foreach (var paragraph in text.Split('\n'))
        {
            var current = "";
            foreach (var word in paragraph.Split(' '))
            {
                var candidate = current.Length == 0 ? word : current + " " + word;
                if (gfx.MeasureString(candidate, font).Width <= maxWidth)
                {
                    current = candidate;
                    continue;
                }
                if (current.Length > 0) { lines.Add(current); current = ""; }
                // A word that is too wide on its own is broken into chunks by dropping one
                // character at a time until each chunk fits. Every chunk keeps at least one
                // character, so the loop ends even at very small widths.
                var remaining = word;
                while (gfx.MeasureString(remaining, font).Width > maxWidth && remaining.Length > 1)
                {
                    int cut = remaining.Length;
                    while (cut > 1 && gfx.MeasureString(remaining[..cut], font).Width > maxWidth) cut--;
                    lines.Add(remaining[..cut]);
                    remaining = remaining[cut..];
                }
                current = remaining;
            }
            lines.Add(current);
        }
        return lines;
    }

    private static void DrawWrappedCentered(XGraphics gfx, List<string> lines, XFont font, XRect rect)
    {
        // Drops lines that do not fit the cell height. For example, a 26-point row holds (int)(26
        // / 10) = 2 lines, and at least one line is always kept.
        int maxLines = Math.Max(1, (int)(rect.Height / LineH));
        if (lines.Count > maxLines) lines = lines.Slice(0, maxLines);
        double total = lines.Count * LineH;
        double y = rect.Y + (rect.Height - total) / 2;
        for (int i = 0; i < lines.Count; i++)
            gfx.DrawString(lines[i], font, XBrushes.Black, new XRect(rect.X, y + i * LineH, rect.Width, LineH), XStringFormats.CenterLeft);
    }

    /// <summary>
    /// Returns the text unchanged if it fits. Otherwise it tries shorter prefixes, from longest to
    /// shortest, each followed by an ellipsis, and returns the first that fits. If none fits, it
    /// returns the ellipsis alone.
    /// </summary>
    private static string Truncate(XGraphics gfx, string text, XFont font, double maxWidth)
    {
        if (string.IsNullOrEmpty(text) || gfx.MeasureString(text, font).Width <= maxWidth) return text;
        for (int len = text.Length - 1; len > 0; len--)
        {
            var candidate = text[..len] + "…";
            if (gfx.MeasureString(candidate, font).Width <= maxWidth) return candidate;
        }
        return "…";
    }

    /// <summary>
    /// Converts layout coordinates, which have a top-left origin, into the PDF page space needed by
    /// annotation /Rect values. The conversion uses the page's graphics transformer.
    /// </summary>
    private static PdfRectangle ToPdf(XGraphics gfx, XRect rect) =>
        new(gfx.Transformer.WorldToDefaultPage(rect));

    /// <summary>
    /// Insets a field 2 points on each side so its box stays inside the cell's grid lines.
    /// </summary>
    private static XRect Pad(XRect rect) =>
        new(rect.X + 2, rect.Y + 2, rect.Width - 4, rect.Height - 4);

    /// <summary>
    /// Each spec becomes one dictionary that serves as both field and widget. It is added to its
    /// page's /Annots, which is created if missing, and to the form's /Fields.
    /// </summary>
    private static void BuildAcroForm(PdfSharp.Pdf.PdfDocument doc, List<FieldSpec> specs)
    {
        var fieldsArray = new PdfArray(doc);
        var helv = StandardFont(doc, "/Helvetica");

        foreach (var spec in specs)
        {
            var annots = spec.Page.Elements.GetArray("/Annots");
            if (annots is null)
            {
                annots = new PdfArray(doc);
                spec.Page.Elements["/Annots"] = annots;
            }

            var field = new PdfDictionary(doc);
            field.Elements["/Type"] = new PdfName("/Annot");
            field.Elements["/Subtype"] = new PdfName("/Widget");
            field.Elements.SetString("/T", spec.Name);
            if (!string.IsNullOrEmpty(spec.Tooltip)) field.Elements.SetString("/TU", spec.Tooltip);
            field.Elements["/P"] = spec.Page.Reference;
            var rect = new PdfArray(doc);
            foreach (var coordinate in new[] { spec.Rect.X1, spec.Rect.Y1, spec.Rect.X2, spec.Rect.Y2 })
                rect.Elements.Add(new PdfReal(coordinate));
            field.Elements["/Rect"] = rect;
            // Annotation flag 4 makes the widget print, and flag 2 hides it. In the field flags, 1
            // means read-only and 4096 means multiline, as defined in the PDF standard.
            int annotFlags = 4;
            if (spec.Hidden) annotFlags |= 2;
            field.Elements.SetInteger("/F", annotFlags);
            int ff = 0;
            if (spec.ReadOnly) ff |= 1;
            if (spec.Multiline) ff |= 4096;
            if (ff != 0) field.Elements.SetInteger("/Ff", ff);
            field.Elements["/FT"] = new PdfName("/Tx");
            // Editable fields use 8-point Helvetica, resolved through the /Helv entry in the
            // form's /DR resources below.
            field.Elements.SetString("/DA", "/Helv 8 Tf 0 g");
            field.Elements.SetString("/V", spec.Value);
            var border = new PdfDictionary(doc);
            border.Elements.SetInteger("/W", 0);
            border.Elements["/S"] = new PdfName("/S");
            field.Elements["/BS"] = border;
            // Only visible fields get an appearance stream. With /NeedAppearances set to false,
            // viewers show these streams as they are.
            if (!spec.Hidden) TextFieldAppearance.Render(doc, field, spec.Value);
            doc.Internals.AddObject(field);
            annots.Elements.Add(field.Reference);
            fieldsArray.Elements.Add(field.Reference);
        }

        var fonts = new PdfDictionary(doc);
        fonts.Elements["/Helv"] = helv.Reference;
        var resources = new PdfDictionary(doc);
        resources.Elements["/Font"] = fonts;

        var acroForm = new PdfDictionary(doc);
        acroForm.Elements["/Fields"] = fieldsArray;
        acroForm.Elements["/DR"] = resources;
        // A font size of 0 in the form-wide default appearance asks viewers to size text
        // automatically.
        acroForm.Elements["/DA"] = new PdfString("/Helv 0 Tf 0 g");
        acroForm.Elements.SetBoolean("/NeedAppearances", false);
        doc.Internals.AddObject(acroForm);
        doc.Internals.Catalog.Elements["/AcroForm"] = acroForm.Reference;
    }

    /// <summary>
    /// Registers a standard Type1 font by name. No font file is embedded.
    /// </summary>
    private static PdfDictionary StandardFont(PdfSharp.Pdf.PdfDocument doc, string baseFont)
    {
        var font = new PdfDictionary(doc);
        font.Elements["/Type"] = new PdfName("/Font");
        font.Elements["/Subtype"] = new PdfName("/Type1");
        font.Elements["/BaseFont"] = new PdfName(baseFont);
        doc.Internals.AddObject(font);
        return font;
    }

    /// <summary>
    /// An empty password leaves the file unencrypted. Otherwise the same password is used as both
    /// user and owner password, filling, annotating, printing and copying stay allowed, and
    /// changing or reassembling pages is blocked.
    /// </summary>
    private static void ApplyOptionalSecurity(PdfSharp.Pdf.PdfDocument doc, string password)
    {
        if (string.IsNullOrEmpty(password)) return;
        var security = doc.SecuritySettings;
        security.UserPassword = password;
        security.OwnerPassword = password;
        security.PermitFormsFill = true;
        security.PermitAnnotations = true;
        security.PermitPrint = true;
        security.PermitExtractContent = true;
        security.PermitModifyDocument = false;
        security.PermitAssembleDocument = false;
    }

    private sealed record FormRow(string Key, string Name, string Address, string Phone, string EmergencyName, string EmergencyPhone, string Section);

    /// <summary>
    /// Value reads the cell text from a FormRow. Suffix names the field and is set only for
    /// unlocked columns.
    /// </summary>
    private sealed record Col(string Label, double Width, bool Locked, string? Suffix, Func<FormRow, string> Value, bool Multiline = false, string? Tooltip = null);

    /// <summary>
    /// Text creates an editable, visible field. HiddenText creates a hidden, read-only, single-line
    /// field.
    /// </summary>
    private sealed record FieldSpec(PdfPage Page, string Name, PdfRectangle Rect, string Value, bool ReadOnly, bool Hidden, bool Multiline, string? Tooltip = null)
    {
        public static FieldSpec Text(PdfPage page, string name, PdfRectangle rect, string value, bool multiline, string? tooltip = null) => new(page, name, rect, value, ReadOnly: false, Hidden: false, Multiline: multiline, Tooltip: tooltip);
        public static FieldSpec HiddenText(PdfPage page, string name, PdfRectangle rect, string value) => new(page, name, rect, value, ReadOnly: true, Hidden: true, Multiline: false);
    }
}
