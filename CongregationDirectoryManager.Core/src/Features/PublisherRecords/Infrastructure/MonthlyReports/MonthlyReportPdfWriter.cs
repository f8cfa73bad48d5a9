/*
 * Lays out a one-page monthly report with PdfSharp drawing calls and turns each input box into an
 * AcroForm field whose value can be read back later. Write draws the static parts (title, year and
 * month labels, table grid, legend) and, for every cell that takes input, adds a FieldSpec holding
 * its name, kind and rectangle. The rectangle is converted to PDF page coordinates while the
 * XGraphics is still open. Once drawing ends, BuildAcroForm turns those specs into widget
 * dictionaries, font resources and the catalog's /AcroForm entry. ApplyOptionalSecurity then
 * encrypts the document if a password was given, and Save writes the file.
 */
using System.Globalization;
using JwPdfManagement.Pdf;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Security;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>
/// Writes a monthly report as a native PdfSharp AcroForm with real form fields
/// (text / dropdown / checkbox) plus two hidden fields per row carrying the
/// publisher Key and display name, so the report can be read back without any OCR.
/// The year is pre-filled; the fields the elder fills stay editable. When a
/// password is given, the file opens only with it.
/// </summary>
public static class MonthlyReportPdfWriter
{
    /// <summary>
    /// Runs before any member is used, so the font resolver is in place before Write creates its
    /// first XFont.
    /// </summary>
    static MonthlyReportPdfWriter()
    {
        PdfFontResolverInstaller.EnsureInstalled();
    }

    /// <param name="password">Password that opens (and, if optional security is
    /// enabled, controls use of) the file. When omitted no encryption is applied
    /// and the file opens without a password.</param>
    public static void Write(string filePath, MonthlyReportFile file, string? password = null)
    {
        // The document is built fully in memory and disposed at the end of the method, after Save.
        using var document = new PdfDocument();
        document.Info.Title = file.HeaderTitle;

        var page = document.AddPage();
        page.Size = PageSize.A4;
        page.Orientation = PageOrientation.Portrait;
        const double labelY = 38;
        // Page layout is in top-left world points: the title baseline is at 26, the year and month
        // row at 38, and the table header starts at 62.
        const double tableTop = labelY + 24;
        // Everything sits on one page with no page break; a long Rows list makes that page
        // taller than A4 so the table and legend still fit, with the 28pt side margin below.
        var footerY = tableTop + 20 + file.Rows.Count * 18 + 16;
        var legend = new[]
        {
            "Uczestniczył — zaznacz, jeśli uczestniczył w służbie (brak zaznaczenia i brak godzin = brak sprawozdania).",
            "P.P. — pionier pomocniczy.",
            "Godziny — tylko pionierzy i pionierzy pomocniczy.",
            "[PS] przy pogrubionym nazwisku — pionier stały.",
        };
        // The last legend line's baseline; with four legend lines and footerY 818 this is 818 + 11
        // + 30 = 859, so the page grows to 887pt.
        var contentBottom = footerY + 11 + (legend.Length - 1) * 10;
        if (contentBottom + 28 > page.Height.Point)
        {
            // The height must be final before XGraphics.FromPdfPage, because the world-to-page
            // conversion in ToPdf depends on it.
            page.Height = XUnit.FromPoint(contentBottom + 28);
        }

        var titleFont = new XFont("Arial", 12, XFontStyleEx.Bold);
        var labelFont = new XFont("Arial", 8.5, XFontStyleEx.Bold);
        var headerFont = new XFont("Arial", 7.5, XFontStyleEx.Bold);
        var cellFont = new XFont("Arial", 8.5, XFontStyleEx.Regular);
        var pioneerFont = new XFont("Arial", 8.5, XFontStyleEx.Bold);
        var footerFont = new XFont("Arial", 7.0, XFontStyleEx.Italic);

        var fillBrush = new XSolidBrush(XColor.FromArgb(232, 236, 244));

        // Each tuple is (header label, column width, cell kind, field-name suffix); the widths add
        // up to 530, so from x = 28 the table ends at 558. The name column has an empty suffix
        // because it gets drawn text, not a field.
        var headers = new[]
        {
            ("Nazwisko i Imię", 180.0, "name", ""),
            ("Uczestniczył", 56.0, "check", "uczest"),
            ("Studia", 42.0, "text", "studia"),
            ("P.P.", 34.0, "check", "pp"),
            ("Godziny", 46.0, "text", "godz"),
            ("Uwagi", 172.0, "text", "uwaga"),
        };
        var months = MonthlyReportColumns.MonthNames;
        // DefaultMonthOrdinal is used directly as an index, so a value outside the MonthNames
        // range throws here.
        var defaultMonth = months[file.DefaultMonthOrdinal];
        var specs = new List<FieldSpec>();

        using (var gfx = XGraphics.FromPdfPage(page))
        {
            gfx.DrawString(file.HeaderTitle, titleFont, XBrushes.Black, new XPoint(28, 26));

            gfx.DrawString("Rok służbowy:", labelFont, XBrushes.Black, new XPoint(28, labelY + 11));
            var yearRect = new XRect(100, labelY, 50, 16);
            gfx.DrawRectangle(new XPen(XColor.FromArgb(187, 187, 187), 0.8), yearRect);
            // The year is written into the field's value, so it shows as typed text that stays
            // editable rather than as drawn text.
            specs.Add(FieldSpec.FilledText("rok", ToPdf(gfx, yearRect), file.Year.ToString(CultureInfo.InvariantCulture)));

            gfx.DrawString("Miesiąc:", labelFont, XBrushes.Black, new XPoint(176, labelY + 11));
            var monthRect = new XRect(220, labelY, 110, 16);
            gfx.DrawRectangle(new XPen(XColor.FromArgb(187, 187, 187), 0.8), monthRect);
            // Only a drawn hint of a dropdown; the real choice list comes from the combo field
            // laid over monthRect.
            gfx.DrawString("▼", cellFont, new XSolidBrush(XColor.FromArgb(187, 187, 187)),
                new XPoint(monthRect.Right - 11, labelY + 11));
            // The dropdown gets the full month list, and its /V and /DV both start at defaultMonth. A
            // month outside the options would still be shown as the value.
            specs.Add(FieldSpec.Combo("miesiac", ToPdf(gfx, monthRect), months.ToArray(), defaultMonth));

            double x = 28.0;
            foreach (var (name, width, _, _) in headers)
            {
                var rect = new XRect(x, tableTop, width, 20);
                gfx.DrawRectangle(fillBrush, rect);
                gfx.DrawRectangle(new XPen(XColor.FromArgb(187, 187, 187), 0.6), rect);
                gfx.DrawString(name, headerFont, XBrushes.Black, new XRect(x + 3, tableTop, width - 6, 20), XStringFormats.Center);
                x += width;
            }

            // Row numbers in field names start at 1, while i starts at 0; every row is 18pt high,
            // directly under the 20pt header.
            for (var i = 0; i < file.Rows.Count; i++)
            {
                var row = file.Rows[i];
                var rowNum = i + 1;
                var rowY = tableTop + 20 + i * 18;
                var cellX = 28.0;

                foreach (var (_, width, kind, suffix) in headers)
                {
                    var rect = new XRect(cellX, rowY, width, 18);
                    switch (kind)
                    {
                        case "name":
                            gfx.DrawRectangle(new XPen(XColor.FromArgb(187, 187, 187), 0.5), rect);
                            // Regular pioneers are marked by the " [PS]" suffix and the bold font,
                            // matching the last legend line.
                            gfx.DrawString(row.IsRegularPioneer ? row.DisplayName + " [PS]" : row.DisplayName,
                                row.IsRegularPioneer ? pioneerFont : cellFont, XBrushes.Black,
                                new XRect(cellX + 5, rowY, width - 8, 18), XStringFormats.CenterLeft);
                            break;
                        case "check":
                            gfx.DrawRectangle(new XPen(XColor.FromArgb(187, 187, 187), 0.5), rect);
                            // Centres an 11pt square in the cell: in the 56pt column it starts
                            // 22.5pt in, and it sits 3.5pt from the row top, leaving 3.5pt below
                            // as well.
                            var boxRect = new XRect(cellX + (width - 11) / 2, rowY + 3.5, 11, 11);
                            specs.Add(FieldSpec.Check(MonthlyReportColumns.RowField(rowNum, suffix), ToPdf(gfx, boxRect)));
                            break;
                        default:
                            gfx.DrawRectangle(new XPen(XColor.FromArgb(187, 187, 187), 0.5), rect);
                            // The text field is inset by Pad, so it does not cover the cell's
                            // drawn border.
                            specs.Add(FieldSpec.Text(MonthlyReportColumns.RowField(rowNum, suffix), ToPdf(gfx, Pad(rect)), readOnly: false));
                            break;
                    }
                    cellX += width;
                }

                // Hidden per-row ids (key + display name).
                specs.Add(FieldSpec.HiddenText(MonthlyReportColumns.RowField(rowNum, "id"),
                    ToPdf(gfx, new XRect(28, rowY, 2, 2)), row.Key));
                specs.Add(FieldSpec.HiddenText(MonthlyReportColumns.RowField(rowNum, "nazwa"),
                    ToPdf(gfx, new XRect(30, rowY, 2, 2)), row.DisplayName));
            }

            gfx.DrawString("Legenda:", headerFont, XBrushes.Black, new XPoint(28, footerY));
            for (var j = 0; j < legend.Length; j++)
            {
                gfx.DrawString(legend[j], footerFont, XBrushes.Black, new XPoint(28, footerY + 11 + j * 10));
            }
        }

        // Must run after the using block ends, since every spec rectangle was already converted
        // while gfx was alive.
        BuildAcroForm(document, page, specs);
        ApplyOptionalSecurity(document, password);
        document.Save(filePath);
    }

    /// <summary>
    /// World space has its origin at the top left and y grows downward; the transformer maps the
    /// rectangle into the page's default PDF space, where y grows upward from the bottom.
    /// </summary>
    private static PdfRectangle ToPdf(XGraphics gfx, XRect r) => new(gfx.Transformer.WorldToDefaultPage(r));

    /// <summary>
    /// For an 18pt row this gives a 12pt-high field, 2pt in from each side and 3pt in from top and
    /// bottom.
    /// </summary>
    private static XRect Pad(XRect r) => new(r.X + 2, r.Y + 3, r.Width - 4, r.Height - 6);

    /// <summary>
    /// Each widget dictionary is merged with its field: the same reference goes into the page's
    /// /Annots and into the /Fields array, so one object is both annotation and terminal field.
    /// </summary>
    private static void BuildAcroForm(PdfDocument doc, PdfPage page, List<FieldSpec> specs)
    {
        var fieldRefs = new PdfArray(doc);

        // Reuses an existing /Annots array if the page already has one, so other annotations are
        // kept.
        var annots = page.Elements.GetArray("/Annots");
        if (annots is null)
        {
            annots = new PdfArray(doc);
            page.Elements["/Annots"] = annots;
        }

        // Both fonts are the standard Type1 fonts, added as indirect objects and named /Helv and
        // /ZaDb in the form's /DR, which the /DA strings below refer to.
        PdfDictionary helv = StandardFont(doc, "/Helvetica");
        PdfDictionary zaDb = StandardFont(doc, "/ZapfDingbats");

        foreach (var f in specs)
        {
            var widget = new PdfDictionary(doc);
            widget.Elements["/Type"] = new PdfName("/Annot");
            widget.Elements["/Subtype"] = new PdfName("/Widget");
            widget.Elements.SetString("/T", f.Name);
            widget.Elements["/P"] = page.Reference;

            var rectArray = new PdfArray(doc);
            foreach (var v in new[] { f.Rect.X1, f.Rect.Y1, f.Rect.X2, f.Rect.Y2 })
            {
                rectArray.Elements.Add(new PdfReal(v));
            }
            widget.Elements["/Rect"] = rectArray;

            var flags = 4; // Print
            if (f.Hidden)
            {
                flags |= 2; // Hidden
            }
            widget.Elements.SetInteger("/F", flags);

            // Field flags go in /Ff, apart from the annotation flags in /F; the entry is left out
            // entirely when no bit is set.
            var ff = 0;
            if (f.ReadOnly)
            {
                ff |= 1; // ReadOnly
            }
            if (f.Kind == "combo")
            {
                // Bit 18 (value 131072) makes a /Ch field a combo box rather than a list box.
                ff |= 1 << 17; // Combo
            }
            if (ff != 0)
            {
                widget.Elements.SetInteger("/Ff", ff);
            }

            if (f.Kind == "check")
            {
                widget.Elements["/FT"] = new PdfName("/Btn");
                // Check boxes start unticked; /AS picks the /Off appearance, and the on state is
                // named /Yes by the appearance dictionary below.
                widget.Elements["/V"] = new PdfName("/Off");
                widget.Elements["/AS"] = new PdfName("/Off");
                // A font size of 0 asks the viewer to fit the glyph to the box.
                widget.Elements.SetString("/DA", "/ZaDb 0 Tf 0 g");

                // Visible border + fill so the unticked box shows in Adobe before the
                // elder ticks it.
                var mk = new PdfDictionary(doc);
                mk.Elements["/BC"] = Rgb(doc, 0, 0, 0);
                mk.Elements["/BG"] = Rgb(doc, 1, 1, 1);
                mk.Elements.SetString("/CA", "4"); // ZapfDingbats "4" = tick
                widget.Elements["/MK"] = mk;

                var bs = new PdfDictionary(doc);
                bs.Elements.SetInteger("/W", 1);
                bs.Elements["/S"] = new PdfName("/S");
                widget.Elements["/BS"] = bs;

                var w = f.Rect.X2 - f.Rect.X1;
                var h = f.Rect.Y2 - f.Rect.Y1;
                var ap = new PdfDictionary(doc);
                // Both appearance streams are sized to the widget rectangle, so they line up with
                // its border; for the 11x11 box w and h are 11.
                ap.Elements["/Yes"] = CheckAppearance(doc, w, h, true, zaDb).Reference;
                ap.Elements["/Off"] = CheckAppearance(doc, w, h, false, zaDb).Reference;
                var apDict = new PdfDictionary(doc);
                apDict.Elements["/N"] = ap;
                widget.Elements["/AP"] = apDict;
            }
            else
            {
                widget.Elements.SetString("/DA", "/Helv 9 Tf 0 g");

                var bs = new PdfDictionary(doc);
                // A zero border width keeps the field from drawing a frame of its own, since the
                // table grid already draws the cell border.
                bs.Elements.SetInteger("/W", 0);
                bs.Elements["/S"] = new PdfName("/S");
                widget.Elements["/BS"] = bs;

                if (f.Kind == "combo")
                {
                    widget.Elements["/FT"] = new PdfName("/Ch");
                    var opt = new PdfArray(doc);
                    foreach (var o in f.Options!)
                    {
                        opt.Elements.Add(new PdfString(o));
                    }
                    widget.Elements["/Opt"] = opt;
                    // The combo's value and default value are the same string, so a form reset
                    // returns to the preselected month.
                    widget.Elements.SetString("/V", f.Value);
                    widget.Elements.SetString("/DV", f.Value);
                }
                else
                {
                    widget.Elements["/FT"] = new PdfName("/Tx");
                    widget.Elements.SetString("/V", f.Value);
                }

                if (!f.Hidden)
                {
                    // Explicit appearance so fills show in Adobe (which ignores /NeedAppearances).
                    TextFieldAppearance.Render(doc, widget, f.Value);
                }
            }

            // Registers the widget as an indirect object so that .Reference exists before it is
            // put into the arrays.
            doc.Internals.AddObject(widget);
            annots.Elements.Add(widget.Reference);
            fieldRefs.Elements.Add(widget.Reference);
        }

        var fontRes = new PdfDictionary(doc);
        fontRes.Elements["/Helv"] = helv.Reference;
        fontRes.Elements["/ZaDb"] = zaDb.Reference;
        var dr = new PdfDictionary(doc);
        dr.Elements["/Font"] = fontRes;

        var acroForm = new PdfDictionary(doc);
        acroForm.Elements["/Fields"] = fieldRefs;
        acroForm.Elements["/DR"] = dr;
        // This is the form-wide default appearance; widgets override it with their own /DA.
        acroForm.Elements["/DA"] = new PdfString("/Helv 0 Tf 0 g");
        // Appearances are written explicitly per field above, so viewers render the
        // filled values immediately without /NeedAppearances (which Adobe ignores).
        acroForm.Elements.SetBoolean("/NeedAppearances", false);
        doc.Internals.AddObject(acroForm);
        doc.Internals.Catalog.Elements["/AcroForm"] = acroForm.Reference;
    }

    /// <summary>
    /// Builds an unembedded standard-font dictionary; viewers supply Helvetica and ZapfDingbats
    /// themselves.
    /// </summary>
    private static PdfDictionary StandardFont(PdfDocument doc, string baseFont)
    {
        var font = new PdfDictionary(doc);
        font.Elements["/Type"] = new PdfName("/Font");
        font.Elements["/Subtype"] = new PdfName("/Type1");
        font.Elements["/BaseFont"] = new PdfName(baseFont);
        doc.Internals.AddObject(font);
        return font;
    }

    /// <summary>
    /// Colour components are in the 0 to 1 range; they are used for the /MK border (black) and
    /// background (white) colours.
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
    /// Builds one normal-appearance form XObject for a check box: a thin stroked border and, when
    /// ticked, the tick glyph.
    /// </summary>
    private static PdfDictionary CheckAppearance(PdfDocument doc, double w, double h, bool ticked, PdfDictionary zapf)
    {
        // Invariant culture with at most two decimals keeps the decimal separator a dot in the
        // content stream, whatever the current culture is.
        string F(double v) => v.ToString("0.##", CultureInfo.InvariantCulture);
        var f = new PdfDictionary(doc);
        f.Elements["/Type"] = new PdfName("/XObject");
        f.Elements["/Subtype"] = new PdfName("/Form");
        f.Elements.SetInteger("/FormType", 1);
        var bbox = new PdfArray(doc);
        foreach (var v in new[] { 0.0, 0.0, w, h })
        {
            bbox.Elements.Add(new PdfReal(v));
        }
        f.Elements["/BBox"] = bbox;
        var fontRes = new PdfDictionary(doc);
        fontRes.Elements["/ZaDb"] = zapf.Reference;
        var resources = new PdfDictionary(doc);
        resources.Elements["/Font"] = fontRes;
        f.Elements["/Resources"] = resources;

        // The border is inset by half a point, so a 0.6-wide stroke stays inside the BBox: for
        // 11x11 the rectangle is 0.5 0.5 10 10.
        var sb = "q 0.6 w 0 G 0.5 0.5 " + F(w - 1) + " " + F(h - 1) + " re S Q";
        if (ticked)
        {
            // For an 11pt box the tick is drawn at 8.8pt, starting at 2.2, 1.98 inside the box.
            sb += "\n0 g BT /ZaDb " + F(h * 0.8) + " Tf " + F(w * 0.2) + " " + F(h * 0.18) + " Td (4) Tj ET";
        }
        f.CreateStream(System.Text.Encoding.ASCII.GetBytes(sb));
        doc.Internals.AddObject(f);
        return f;
    }

    private static void ApplyOptionalSecurity(PdfDocument doc, string? password)
    {
        // Null or empty means no encryption at all, so the saved file opens without a password.
        if (string.IsNullOrEmpty(password))
        {
            return;
        }

        var security = doc.SecuritySettings;
        security.UserPassword = password;
        security.OwnerPassword = password;
        // Filling fields, annotating, printing and extracting are allowed, while changing or
        // reassembling pages is not.
        security.PermitFormsFill = true;
        security.PermitAnnotations = true;
        security.PermitPrint = true;
        security.PermitExtractContent = true;
        security.PermitModifyDocument = false;
        security.PermitAssembleDocument = false;
    }

    /// <summary>
    /// Kind is one of "text", "combo" or "check", and each factory below sets the fields that kind
    /// needs. Options is used only by combos, and Hidden is set only by HiddenText.
    /// </summary>
    private sealed record FieldSpec(
        string Name,
        string Kind,
        PdfRectangle Rect,
        string Value,
        string[]? Options,
        bool ReadOnly,
        bool Hidden)
    {
        public static FieldSpec Text(string name, PdfRectangle rect, bool readOnly) =>
            new(name, "text", rect, "", null, readOnly, false);

        public static FieldSpec FilledText(string name, PdfRectangle rect, string value) =>
            new(name, "text", rect, value, null, false, false);

        /// <summary>
        /// Hidden fields are also read-only, and BuildAcroForm renders no appearance for them.
        /// </summary>
        public static FieldSpec HiddenText(string name, PdfRectangle rect, string value) =>
            new(name, "text", rect, value, null, true, true);

        public static FieldSpec Combo(string name, PdfRectangle rect, string[] options, string value) =>
            new(name, "combo", rect, value, options, false, false);

        public static FieldSpec Check(string name, PdfRectangle rect) =>
            new(name, "check", rect, "", null, false, false);
    }
}
