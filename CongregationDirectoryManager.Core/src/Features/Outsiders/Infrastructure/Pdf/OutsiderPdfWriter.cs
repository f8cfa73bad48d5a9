/*
 * Draws a table of person rows as a landscape A4 PDF. Shaded, read-only columns are printed as
 * plain text, and the other columns become fillable AcroForm fields. Write lays out one row at a
 * time and opens a new page when the next row would cross the bottom margin. As it draws, it adds
 * a FieldSpec for each form field to one shared list, holding the field's page and its rectangle
 * in PDF page coordinates. Only after all drawing ends does BuildAcroForm turn those specs into
 * widget annotations and the catalog's form dictionary. After that the optional password is
 * applied and the file is saved.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using JwPdfManagement.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Security;
using System.Globalization;
using System.Text;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;

public static class OutsiderPdfWriter
{
    /// <summary>
    /// Margins in points. The left and right margins also bound the page-number and footer text
    /// boxes.
    /// </summary>
    private const double Left = 28;
    private const double Right = 28;
    private const double TopMargin = 26;
    private const double BottomMargin = 26;

    /// <summary>
    /// HeadH is the header row height. Body rows are clamped between MinRowH and MaxRowH. LineH is
    /// the spacing for wrapped text and also the extra padding added to each row's height.
    /// </summary>
    private const double HeadH = 22;
    private const double MinRowH = 28;
    private const double MaxRowH = 110;
    private const double LineH = 10;

    /// <summary>
    /// Printed dimly under the header label of the one column that sets it as its Hint.
    /// </summary>
    private const string DateHint = "dd.mm.rrrr";

    private const string FooterNote =
        "Skont. — zaznacz, gdy udało się skontaktować. Data kontaktu bez zaznaczenia = próba nieudana.";

    /// <summary>
    /// The widths add up to 784 points, which just fits the 786 points between the margins of
    /// landscape A4 (842 − 28 − 28). Kind selects the cell type: "locked" is drawn text, "check" is
    /// a checkbox, and anything else is a text field. Suffix forms the per-row field name.
    /// </summary>
    private static readonly Col[] Columns =
    {
        new("Nazwisko i Imię",        118, "locked", null, r => r.FullName),
        new("Data usunięcia",          62, "locked", null, r => r.RemovalDate, Center: true),
        new("Uwagi",                   88, "locked", null, r => r.Notes),
        new("Osoba odpowiedzialna",    98, "locked", null, r => r.Responsible),
        new("Termin Do",               58, "locked", null, r => r.Deadline, Center: true),
        new("Dane kontaktowe",        132, "text", "kontakt", r => r.ContactInfo, Multiline: true),
        new("Dodatkowe informacje",   132, "text", "info", r => r.AdditionalInfo, Multiline: true),
        new("Skont.",                  30, "check", "skon", null),
        new("Data kontaktu",           66, "text", "datakont", r => r.ContactDate, DateHint, Center: true),
    };

    /// <summary>
    /// Installs the font resolver before any XFont is created in Write.
    /// </summary>
    static OutsiderPdfWriter()
    {
        PdfFontResolverInstaller.EnsureInstalled();
    }

    /// <summary>
    /// An empty or null password leaves the file unencrypted. Throws before anything is created if
    /// the path is blank or the document is null.
    /// </summary>
    public static void Write(string filePath, OutsiderPdfDocument document, string? password = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);
        ArgumentNullException.ThrowIfNull(document);

        // The finally block disposes the document even when drawing, form building or saving
        // throws.
        var doc = new PdfDocument();
        try
        {
            doc.Info.Title = document.Title;

            var titleFont = new XFont("Arial", 13, XFontStyleEx.Bold);
            var subtitleFont = new XFont("Arial", 9.5);
            var headFont = new XFont("Arial", 7.5, XFontStyleEx.Bold);
            var hintFont = new XFont("Arial", 6);
            var bodyFont = new XFont("Arial", 8);
            var pageFont = new XFont("Arial", 8, XFontStyleEx.Italic);

            var grid = XColor.FromArgb(187, 187, 187);
            var headBg = XColor.FromArgb(232, 236, 244);
            var lockBg = XColor.FromArgb(242, 242, 242);

            // Gets specs from every page in drawing order. BuildAcroForm keeps that order in
            // /Fields.
            var specs = new List<FieldSpec>();

            // StartPage assigns these before first use. The local functions capture them, so a
            // page break updates the ones the loop reads.
            PdfPage page = null!;
            XGraphics gfx = null!;
            double y = 0, pageWidth = 0, pageHeight = 0;
            var pageNumber = 0;

            // Draws the header at the current y and then moves y down by HeadH, so rows start
            // directly below it.
            void DrawTableHeader()
            {
                double x = Left;
                foreach (var c in Columns)
                {
                    var cell = new XRect(x, y, c.Width, HeadH);
                    gfx.DrawRectangle(new XSolidBrush(headBg), cell);
                    gfx.DrawRectangle(new XPen(grid, 0.6), cell);
                    // A column with a hint uses a two-line header. Without one, the label is
                    // centred over the full header height.
                    if (c.Hint is not null)
                    {
                        // Two lines: the column name, and a dimmer hint below it.
                        gfx.DrawString(Truncate(gfx, c.Label, headFont, c.Width - 6), headFont, XBrushes.Black,
                            new XRect(x + 3, y + 1, c.Width - 6, 14), XStringFormats.Center);
                        gfx.DrawString(c.Hint, hintFont, new XSolidBrush(grid),
                            new XRect(x + 3, y + HeadH - 9, c.Width - 6, 8), XStringFormats.Center);
                    }
                    else
                    {
                        gfx.DrawString(Truncate(gfx, c.Label, headFont, c.Width - 6), headFont, XBrushes.Black,
                            new XRect(x + 3, y, c.Width - 6, HeadH), XStringFormats.Center);
                    }
                    x += c.Width;
                }
                y += HeadH;
            }

            // Disposing the previous page's graphics finishes that page's drawing before a new
            // page is added. On the first call gfx is still null.
            void StartPage()
            {
                gfx?.Dispose();
                page = doc.AddPage();
                page.Size = PdfSharp.PageSize.A4;
                page.Orientation = PdfSharp.PageOrientation.Landscape;
                gfx = XGraphics.FromPdfPage(page);
                // Read after orientation is set, so the width is the long side of the page.
                pageWidth = page.Width.Point;
                pageHeight = page.Height.Point;
                pageNumber++;

                gfx.DrawString(document.Title, titleFont, XBrushes.Black, Left, TopMargin + 8);
                if (!string.IsNullOrWhiteSpace(document.Subtitle))
                {
                    gfx.DrawString(document.Subtitle, subtitleFont, XBrushes.Black, Left, TopMargin + 22);
                }
                // Page number, top right.
                gfx.DrawString($"Strona {pageNumber}", pageFont, new XSolidBrush(grid),
                    new XRect(Left, TopMargin, pageWidth - Left - Right, 12),
                    XStringFormats.TopRight);
                // Footer note, printed on every page.
                gfx.DrawString(FooterNote, pageFont, new XSolidBrush(grid),
                    new XRect(Left, pageHeight - BottomMargin + 6,
                        pageWidth - Left - Right, 12),
                    XStringFormats.TopLeft);

                // Table starts at y = 56 and, after the header, rows start at 78.
                y = TopMargin + 30;
                DrawTableHeader();
            }

            StartPage();
            // Kept so the year and period hidden fields always land on page one, whatever page the
            // loop ends on.
            var firstPage = page;

            for (var i = 0; i < document.Rows.Count; i++)
            {
                var row = document.Rows[i];
                var rowH = RowHeight(gfx, row, bodyFont);
                // Breaks when the row would cross pageHeight − 26. For example, with a height of
                // about 595, y = 500 and rowH = 80 give 580 > 569, so a new page starts. The
                // second test skips the break when no row has been drawn on the current page yet,
                // so a new page is never followed by another empty one.
                if (y + rowH > pageHeight - BottomMargin && y > TopMargin + 30 + HeadH)
                {
                    StartPage();
                }

                // Passes n = i + 1, so row field names are numbered from 1.
                DrawRow(gfx, page, row, i + 1, y, rowH, specs, bodyFont, grid, lockBg);
                y += rowH;
            }

            // With no rows, only the header and this message appear on the single page.
            if (document.Rows.Count == 0)
            {
                gfx.DrawString("Brak osób na liście.", bodyFont, new XSolidBrush(grid),
                    Left, y + 14);
            }

            // Hidden fields carrying the service year and period.
            specs.Add(FieldSpec.HiddenText(firstPage, "rok",
                ToPdf(gfx, new XRect(Left, TopMargin, 1, 1)),
                document.ServiceYear.ToString(CultureInfo.InvariantCulture)));
            // Offset by one point from the year field so the two 1×1 rectangles do not coincide.
            specs.Add(FieldSpec.HiddenText(firstPage, "okres",
                ToPdf(gfx, new XRect(Left + 1, TopMargin, 1, 1)),
                document.Period.ToString(CultureInfo.InvariantCulture)));

            // Finishes the last page's drawing before the widgets are attached to the pages.
            gfx.Dispose();

            // The form must exist before security settings are applied, and saving comes last.
            BuildAcroForm(doc, specs);
            ApplyOptionalSecurity(doc, password);

            doc.Save(filePath);
        }
        finally
        {
            doc.Dispose();
        }
    }

    /// <summary>
    /// Counts wrapped lines only in columns that wrap. Checkboxes, centred single-line columns and
    /// columns with no value are skipped. Height is lines × 10 + 10, so 1 line gives 20 and is
    /// raised to 28, 4 lines give 50, and 12 lines give 130 and are capped at 110.
    /// </summary>
    private static double RowHeight(XGraphics gfx, OutsiderPdfRow row, XFont font)
    {
        var maxLines = 1;
        foreach (var c in Columns)
        {
            if (c.Kind == "check" || c.Center || c.Value is null)
            {
                continue;
            }

            maxLines = Math.Max(maxLines, WrapText(gfx, c.Value(row), font, c.Width - 8).Count);
        }

        var h = maxLines * LineH + LineH;
        return Math.Clamp(h, MinRowH, MaxRowH);
    }

    /// <summary>
    /// Draws one row's cells left to right and adds its form specs. Locked cells are painted text.
    /// The check cell gets a centred 12×12 checkbox. Other cells become text fields inset from the
    /// grid lines.
    /// </summary>
    private static void DrawRow(
        XGraphics gfx,
        PdfPage page,
        OutsiderPdfRow row,
        int n,
        double top,
        double rowH,
        List<FieldSpec> specs,
        XFont bodyFont,
        XColor grid,
        XColor lockBg)
    {
        var x = Left;
        foreach (var c in Columns)
        {
            var cell = new XRect(x, top, c.Width, rowH);
            switch (c.Kind)
            {
                case "locked":
                    gfx.DrawRectangle(new XSolidBrush(lockBg), cell);
                    gfx.DrawRectangle(new XPen(grid, 0.5), cell);
                    // Inset 4 points on each side, matching the width − 8 that RowHeight wrapped
                    // against.
                    var lockedRect = new XRect(x + 4, top, c.Width - 8, rowH);
                    if (c.Center)
                    {
                        // The "!" relies on every locked column having a Value. Centred locked
                        // columns are cut with an ellipsis rather than wrapped.
                        gfx.DrawString(Truncate(gfx, c.Value!(row), bodyFont, lockedRect.Width),
                            bodyFont, XBrushes.Black, lockedRect, XStringFormats.Center);
                    }
                    else
                    {
                        var lines = WrapText(gfx, c.Value!(row), bodyFont, lockedRect.Width);
                        DrawWrappedCentered(gfx, lines, bodyFont, lockedRect);
                    }

                    break;

                case "check":
                    gfx.DrawRectangle(new XPen(grid, 0.5), cell);
                    // Centres a 12-point box in the cell. For the 30-wide column and a 28-high row
                    // it sits at x + 9 and top + 8.
                    var box = new XRect(x + (c.Width - 12) / 2, top + (rowH - 12) / 2, 12, 12);
                    specs.Add(FieldSpec.Check(page, OutsiderPdfColumns.RowField(n, c.Suffix), ToPdf(gfx, box), row.ContactSucceeded));
                    break;

                default:
                    gfx.DrawRectangle(new XPen(grid, 0.5), cell);
                    // Only the contact-date field gets a tooltip with the expected date format.
                    var isDate = c.Suffix == "datakont";
                    specs.Add(FieldSpec.Text(
                        page,
                        OutsiderPdfColumns.RowField(n, c.Suffix),
                        ToPdf(gfx, Pad(cell)),
                        c.Value!(row),
                        c.Multiline,
                        isDate ? "Format: dd.mm.rrrr" : null,
                        center: c.Center));
                    break;
            }

            x += c.Width;
        }

        // Two hidden 2×2 fields at the row's top-left corner hold the row key and the full name.
        // They are named through RowField with the same row number as the visible fields, so a
        // filled form can be matched back to its source row.
        var anchor = ToPdf(gfx, new XRect(Left, top, 2, 2));
        specs.Add(FieldSpec.HiddenText(page, OutsiderPdfColumns.RowField(n, "id"), anchor, row.Key));
        specs.Add(FieldSpec.HiddenText(page, OutsiderPdfColumns.RowField(n, "nazwa"),
            ToPdf(gfx, new XRect(Left + 2, top, 2, 2)), row.FullName));
    }

    /// <summary>
    /// Splits the text on '\n' into paragraphs, then packs space-separated words greedily while the
    /// measured width stays within maxWidth. Empty or whitespace text yields one empty line, so
    /// every row counts at least one line.
    /// </summary>
    private static List<string> WrapText(XGraphics gfx, string text, XFont font, double maxWidth)
    {
        var lines = new List<string>();
        if (string.IsNullOrWhiteSpace(text))
        {
            return new List<string> { "" };
        }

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

                // Ends the current line before the word that did not fit. That word then starts a
                // new line, or is split if it is too wide on its own.
                if (current.Length > 0)
                {
                    lines.Add(current);
                    current = "";
                }

                // A single word longer than the column gets hard-wrapped.
                var remaining = word;
                // Emits the longest prefix that fits, and at least one character, until the rest
                // fits. The leftover becomes the start of the next line, and later words can join
                // it.
                while (gfx.MeasureString(remaining, font).Width > maxWidth && remaining.Length > 1)
                {
                    var cut = remaining.Length;
                    while (cut > 1 && gfx.MeasureString(remaining[..cut], font).Width > maxWidth)
                    {
                        cut--;
                    }

                    lines.Add(remaining[..cut]);
                    remaining = remaining[cut..];
                }

                current = remaining;
            }

            // Each paragraph adds its last line even when that line is empty, so blank lines in
            // the text count toward the row height.
            lines.Add(current);
        }

        return lines;
    }

    /// <summary>
    /// Shows at most floor(height / 10) lines. A 28-high row shows 2 lines and drops the rest. The
    /// block is centred vertically, so 2 lines (20 points) start 4 points below the rect's top.
    /// </summary>
    private static void DrawWrappedCentered(XGraphics gfx, List<string> lines, XFont font, XRect rect)
    {
        var maxLines = Math.Max(1, (int)(rect.Height / LineH));
        if (lines.Count > maxLines)
        {
            lines = lines.Slice(0, maxLines);
        }

        var blockHeight = lines.Count * LineH;
        var top = rect.Y + (rect.Height - blockHeight) / 2;
        for (var i = 0; i < lines.Count; i++)
        {
            gfx.DrawString(lines[i], font, XBrushes.Black,
                new XRect(rect.X, top + i * LineH, rect.Width, LineH),
                XStringFormats.CenterLeft);
        }
    }

    /// <summary>
    /// Returns the text unchanged when it is empty or already fits. Otherwise it drops characters
    /// from the end one at a time and adds an ellipsis, returning the first version that fits, or a
    /// lone ellipsis if none does.
    /// </summary>
    private static string Truncate(XGraphics gfx, string text, XFont font, double maxWidth)
    {
        if (string.IsNullOrEmpty(text) || gfx.MeasureString(text, font).Width <= maxWidth)
        {
            return text;
        }

        for (var cut = text.Length - 1; cut > 0; cut--)
        {
            var candidate = text[..cut] + "…";
            if (gfx.MeasureString(candidate, font).Width <= maxWidth)
            {
                return candidate;
            }
        }

        return "…";
    }

    /// <summary>
    /// Widget /Rect entries need the page's default PDF coordinates rather than the drawing space,
    /// so every field rectangle goes through this.
    /// </summary>
    private static PdfRectangle ToPdf(XGraphics gfx, XRect r)
    {
        return new PdfRectangle(gfx.Transformer.WorldToDefaultPage(r));
    }

    /// <summary>
    /// Keeps text fields 2 points inside the cell's grid lines.
    /// </summary>
    private static XRect Pad(XRect r)
    {
        return new XRect(r.X + 2, r.Y + 2, r.Width - 4, r.Height - 4);
    }

    /// <summary>
    /// Each spec becomes one combined field-and-widget dictionary. That dictionary is referenced
    /// from its page's /Annots and from the form's /Fields.
    /// </summary>
    private static void BuildAcroForm(PdfDocument doc, List<FieldSpec> specs)
    {
        var fields = new PdfArray(doc);
        var helvetica = StandardFont(doc, "/Helvetica");
        var zapf = StandardFont(doc, "/ZapfDingbats");

        foreach (var spec in specs)
        {
            // Creates the page's /Annots array the first time a field is placed on that page.
            var annots = spec.Page.Elements.GetArray("/Annots");
            if (annots is null)
            {
                annots = new PdfArray(doc);
                spec.Page.Elements["/Annots"] = annots;
            }

            var widget = new PdfDictionary(doc);
            widget.Elements["/Type"] = new PdfName("/Annot");
            widget.Elements["/Subtype"] = new PdfName("/Widget");
            widget.Elements.SetString("/T", spec.Name);
            if (!string.IsNullOrEmpty(spec.Tooltip))
            {
                widget.Elements.SetString("/TU", spec.Tooltip);
            }
            widget.Elements["/P"] = spec.Page.Reference;

            var rectArray = new PdfArray(doc);
            foreach (var v in new[] { spec.Rect.X1, spec.Rect.Y1, spec.Rect.X2, spec.Rect.Y2 })
            {
                rectArray.Elements.Add(new PdfReal(v));
            }
            widget.Elements["/Rect"] = rectArray;

            // Annotation flag bit 3 (value 4) makes the widget print, and bit 2 (value 2) hides
            // it.
            var flags = 1 << 2; // Print
            if (spec.Hidden)
            {
                flags |= 1 << 1;
            }
            widget.Elements.SetInteger("/F", flags);

            // Field flag bit 1 is ReadOnly and bit 13 (1 << 12) is Multiline. /Ff is written only
            // when one of them is set.
            var ff = 0;
            if (spec.ReadOnly)
            {
                ff |= 1 << 0;
            }
            if (spec.Multiline)
            {
                ff |= 1 << 12;
            }
            if (ff != 0)
            {
                widget.Elements.SetInteger("/Ff", ff);
            }

            if (spec.Kind == "check")
            {
                widget.Elements["/FT"] = new PdfName("/Btn");
                // /V and /AS use the same state name as the keys of the /AP /N dictionary, so the
                // stored value and the shown appearance agree.
                var state = spec.Checked ? "/Yes" : "/Off";
                widget.Elements["/V"] = new PdfName(state);
                widget.Elements["/AS"] = new PdfName(state);
                widget.Elements.SetString("/DA", "/ZaDb 0 Tf 0 g");

                var mk = new PdfDictionary(doc);
                mk.Elements["/BC"] = Rgb(doc, 0, 0, 0);
                mk.Elements["/BG"] = Rgb(doc, 1, 1, 1);
                // The caption character matches the glyph that CheckAppearance draws in the ticked
                // state.
                mk.Elements.SetString("/CA", "4");
                widget.Elements["/MK"] = mk;

                var bs = new PdfDictionary(doc);
                bs.Elements.SetInteger("/W", 1);
                bs.Elements["/S"] = new PdfName("/S");
                widget.Elements["/BS"] = bs;

                // The widget's own size in page points, used as the appearance bounding box. It is
                // 12×12 unless the drawing space is scaled.
                var w = spec.Rect.X2 - spec.Rect.X1;
                var h = spec.Rect.Y2 - spec.Rect.Y1;

                var on = CheckAppearance(doc, w, h, ticked: true, zapf);
                var offForm = CheckAppearance(doc, w, h, ticked: false, zapf);
                var ap = new PdfDictionary(doc);
                ap.Elements["/Yes"] = on.Reference;
                ap.Elements["/Off"] = offForm.Reference;

                var n = new PdfDictionary(doc);
                n.Elements["/N"] = ap;
                widget.Elements["/AP"] = n;
            }
            else
            {
                // Text fields use the /Helv resource at 8 points, and /Q 1 centres them when the
                // column asks for it.
                widget.Elements["/FT"] = new PdfName("/Tx");
                widget.Elements.SetString("/DA", "/Helv 8 Tf 0 g");
                widget.Elements.SetString("/V", spec.Value);
                if (spec.Center)
                {
                    widget.Elements.SetInteger("/Q", 1);
                }

                var bs = new PdfDictionary(doc);
                // Border width 0, because the table's grid lines already frame the cell.
                bs.Elements.SetInteger("/W", 0);
                bs.Elements["/S"] = new PdfName("/S");
                widget.Elements["/BS"] = bs;

                // Hidden widgets get no appearance stream.
                if (!spec.Hidden)
                {
                    // Visible text fields get an appearance from their current value. Together
                    // with /NeedAppearances false below, this is what viewers display.
                    TextFieldAppearance.Render(doc, widget, spec.Value);
                }
            }

            // Registers the widget as an indirect object before its reference is stored in both
            // arrays.
            doc.Internals.AddObject(widget);
            annots.Elements.Add(widget.Reference);
            fields.Elements.Add(widget.Reference);
        }

        // Both fonts live in the AcroForm's shared /DR dictionary.
        var dr = new PdfDictionary(doc);
        // These names must match the /Helv and /ZaDb names used in the /DA strings above.
        dr.Elements["/Helv"] = helvetica.Reference;
        dr.Elements["/ZaDb"] = zapf.Reference;

        var resources = new PdfDictionary(doc);
        resources.Elements["/Font"] = dr;

        var acroForm = new PdfDictionary(doc);
        acroForm.Elements["/Fields"] = fields;
        acroForm.Elements["/DR"] = resources;
        // The form-wide default appearance uses font size 0, which the PDF standard treats as
        // auto-size.
        acroForm.Elements["/DA"] = new PdfString("/Helv 0 Tf 0 g");
        acroForm.Elements.SetBoolean("/NeedAppearances", false);
        doc.Internals.AddObject(acroForm);
        doc.Internals.Catalog.Elements["/AcroForm"] = acroForm.Reference;
    }

    /// <summary>
    /// Builds an unembedded Type1 font dictionary for one of the standard base fonts.
    /// </summary>
    private static PdfDictionary StandardFont(PdfDocument doc, string baseFont)
    {
        // AddObject registers the font as an indirect object, so the AcroForm
        // can reference it.
        var font = new PdfDictionary(doc);
        font.Elements["/Type"] = new PdfName("/Font");
        font.Elements["/Subtype"] = new PdfName("/Type1");
        font.Elements["/BaseFont"] = new PdfName(baseFont);
        doc.Internals.AddObject(font);
        return font;
    }

    /// <summary>
    /// Colour components range from 0 to 1, as /MK /BC and /BG expect.
    /// </summary>
    private static PdfArray Rgb(PdfDocument doc, double r, double g, double b)
    {
        var arr = new PdfArray(doc);
        arr.Elements.Add(new PdfReal(r));
        arr.Elements.Add(new PdfReal(g));
        arr.Elements.Add(new PdfReal(b));
        return arr;
    }

    /// <summary>
    /// Returns a form XObject with a thin border and, when ticked, a single
    /// ZapfDingbats "4" glyph, drawn with the document's shared
    /// <paramref name="zapf"/> font.
    /// </summary>
    private static PdfDictionary CheckAppearance(PdfDocument doc, double w, double h, bool ticked, PdfDictionary zapf)
    {
        // Uses invariant culture so numbers always have a '.' decimal point in the content stream,
        // with at most two decimals.
        string F(double v) => v.ToString("0.##", CultureInfo.InvariantCulture);

        // A form XObject whose bounding box starts at the origin and has the widget's size.
        var x = new PdfDictionary(doc);
        x.Elements["/Type"] = new PdfName("/XObject");
        x.Elements["/Subtype"] = new PdfName("/Form");
        x.Elements.SetInteger("/FormType", 1);
        var bbox = new PdfArray(doc);
        foreach (var c in new[] { 0.0, 0.0, w, h })
        {
            bbox.Elements.Add(new PdfReal(c));
        }
        x.Elements["/BBox"] = bbox;

        var baseFonts = new PdfDictionary(doc);
        baseFonts.Elements["/ZaDb"] = zapf.Reference;
        var resources = new PdfDictionary(doc);
        resources.Elements["/Font"] = baseFonts;
        x.Elements["/Resources"] = resources;

        // The border rectangle is inset so the stroke stays inside the bbox.
        var border = $"q 0.6 w 0 G 0.5 0.5 {F(w - 1)} {F(h - 1)} re S Q";
        // For a 12×12 box the glyph is 9.6 points, placed at 2.4 and 2.16 from the lower left.
        var content = ticked
            ? $"{border}\n0 g BT /ZaDb {F(h * 0.8)} Tf {F(w * 0.2)} {F(h * 0.18)} Td (4) Tj ET"
            : border;

        // ASCII is enough because the content holds only operators, digits and the glyph
        // character.
        x.CreateStream(Encoding.ASCII.GetBytes(content));
        doc.Internals.AddObject(x);
        return x;
    }

    /// <summary>
    /// The same password is used as both the user and the owner password. Filling forms,
    /// annotating, printing and extracting stay allowed, while modifying and assembling are denied.
    /// </summary>
    private static void ApplyOptionalSecurity(PdfDocument doc, string? password)
    {
        if (string.IsNullOrEmpty(password))
        {
            return;
        }

        var settings = doc.SecuritySettings;
        settings.UserPassword = password;
        settings.OwnerPassword = password;
        settings.PermitFormsFill = true;
        settings.PermitAnnotations = true;
        settings.PermitPrint = true;
        settings.PermitExtractContent = true;
        settings.PermitModifyDocument = false;
        settings.PermitAssembleDocument = false;
    }

    /// <summary>
    /// Value is null only for the check column, which reads its state from row.ContactSucceeded.
    /// Center and Multiline control drawing, row height and the field flags.
    /// </summary>
    private sealed record Col(string Label, double Width, string Kind, string? Suffix,
        Func<OutsiderPdfRow, string>? Value, string? Hint = null,
        bool Center = false, bool Multiline = false);

    /// <summary>
    /// One form field waiting to be written: its page, name, PDF rectangle, initial value and
    /// flags.
    /// </summary>
    private sealed record FieldSpec(
        PdfPage Page,
        string Name,
        string Kind,
        PdfRectangle Rect,
        string Value,
        bool ReadOnly,
        bool Hidden,
        bool Multiline,
        bool Checked,
        string? Tooltip = null,
        bool Center = false)
    {
        /// <summary>
        /// Creates an editable, visible text field.
        /// </summary>
        public static FieldSpec Text(PdfPage page, string name, PdfRectangle rect, string value, bool multiline,
            string? tooltip = null, bool center = false)
            => new(page, name, "text", rect, value, false, false, multiline, false, tooltip, center);

        /// <summary>
        /// Creates a read-only, hidden single-line text field, used for the row key, the row name,
        /// the year and the period.
        /// </summary>
        public static FieldSpec HiddenText(PdfPage page, string name, PdfRectangle rect, string value)
            => new(page, name, "text", rect, value, true, true, false, false);

        /// <summary>
        /// Creates an editable checkbox with an empty Value. Its state comes from isChecked.
        /// </summary>
        public static FieldSpec Check(PdfPage page, string name, PdfRectangle rect, bool isChecked)
            => new(page, name, "check", rect, "", false, false, false, isChecked);
    }
}
