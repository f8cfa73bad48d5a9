using System.Globalization;

using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.GroupList;

/// <summary>
/// Lays the group list out as an A4 portrait page, mirroring
/// <c>sluzba_v2.html</c> and <c>sluzba_v2.css</c>: a header strip, three group columns
/// drawn as purple bands with one row per publisher, and a footer strip. Groups that
/// do not fit the remaining height continue on a fresh page.
/// </summary>
public static class GroupListPdfWriter
{
    // 28 pt side margins, matching `.page { padding: 28pt }`.
    private const double MarginLeft = 28;
    private const double MarginRight = 28;

    // Vertical positions of the header band.
    private const double HeaderTop = 30; // Header band top
    private const double HeaderHeight = 24; // Title baseline band depth (height:24pt)
    private const double HeaderGap = 12;
    
    /// <summary>
    /// Also sets the footer text strip: it starts at PageHeight − 30 − 12 and is 14 pt tall.
    /// </summary>
    private const double FooterHeight = 30; // Footer band offset from page edge
    
    // Band geometry, mirroring `.columns { top:30pt }` and `.col-bar`.
    // Top = HeaderTop + HeaderHeight + HeaderGap = 30 + 24 + 12 = 66.
    // Content bottom = PageHeight − FooterHeight − 22.
    // Row heights scale by the fit factor.
    private const int ColumnsPerBand = 3;
    private const double Gutter = 20; // Gap between columns (column-gap).
    private const double BaseBarHeight = 17; // 14.5 line-height + 2.5 padding.
    private const double BaseRowHeight = 15; // .row height.
    private const double BaseInactiveBarHeight = 15;
    private const double BaseBandGap = 22; // Gap between bands of groups.
    private const double NumberCellWidth = 22; // Number cell with a divider line on the right.
    private const double NamePad = 5; // Gap between number cell and name text.
    private const double InactiveIndent = 6; // Inactive rows are indented relative to group rows.
    private const double BarPad = 6; // Horizontal inset for bar title text.
    private const double MinScale = 0.6;

    private const string SheetTitle = "Grupy służby";
    private const string InactiveBarTitle = "NIECZYNNI POD OPIEKĄ";
    private const string ContinuedSuffix = " (cd.)";
    private const string Legend = "pogrubienie – nadzorca · podkreślenie – pomocnik";

    // Named palette (sluzba_v2.css) — built once; these never change.
    private static readonly XColor Purple = XColor.FromArgb(0xA0, 0x2B, 0x93);
    private static readonly XColor Rule = XColor.FromArgb(0x8A, 0x8A, 0x8A);
    private static readonly XColor NumberInk = XColor.FromArgb(0x55, 0x55, 0x55);
    private static readonly XColor InactiveBar = XColor.FromArgb(0xE4, 0xE4, 0xE4);
    private static readonly XColor InactiveBarInk = XColor.FromArgb(0x33, 0x33, 0x33);
    private static readonly XColor InactiveInk = XColor.FromArgb(0x44, 0x44, 0x44);
    private static readonly XColor InactiveRule = XColor.FromArgb(0xBD, 0xBD, 0xBD);
    private static readonly XColor Muted = XColor.FromArgb(0x6B, 0x6B, 0x6B);

    /// <summary>
    /// Runs before Write, and so before the Layout field initialisers create any XFont, so the
    /// fonts resolve through the installed resolver.
    /// </summary>
    static GroupListPdfWriter() => PdfFontResolverInstaller.EnsureInstalled();

    /// <summary>Writes the list to the given file and returns the page count.</summary>
    public static int Write(string path, GroupListDocument document)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(path);
        ArgumentNullException.ThrowIfNull(document);

        using var pdf = new PdfDocument();
        // Invariant culture keeps the year free of locale-specific digit grouping.
        pdf.Info.Title = "Grupy służby – " + document.Year.ToString(CultureInfo.InvariantCulture);

        var layout = new Layout(pdf, document);
        layout.Run();

        // A single-page sheet gets no page numbers.
        if (pdf.PageCount > 1)
            StampPageNumbers(pdf);

        int pageCount = pdf.PageCount;
        pdf.Save(path);
        return pageCount;
    }

    /// <summary>
    /// Adds page numbers after the content is laid out, once the page count is known.
    /// </summary>
    private static void StampPageNumbers(PdfDocument doc)
    {
        var font = new XFont("Arial", 8.5, XFontStyleEx.Regular);
        var brush = new XSolidBrush(Muted);
        string total = doc.PageCount.ToString(CultureInfo.InvariantCulture);

        for (int i = 0; i < doc.PageCount; i++)
        {
            var page = doc.Pages[i];
            // Append draws over the content already on the page instead of replacing it.
            using var gfx = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append);

            // For example, "Strona 2 / 3".
            string label = "Strona " + (i + 1).ToString(CultureInfo.InvariantCulture) + " / " + total;
            // Uses the same strip as the footer, so the number sits centred between the date on
            // the left and the legend on the right.
            var rc = new XRect(MarginLeft, page.Height.Point - FooterHeight - HeaderGap,
                page.Width.Point - MarginLeft - MarginRight, 14);
            gfx.DrawString(label, font, brush, rc, XStringFormats.BottomCenter);
        }
    }

    /// <summary>One column slot: a block, the number to start it at, and whether it is a
    /// continuation of one already placed (so it repeats the title).</summary>
    private sealed record Slot(GroupListBlock Block, int FirstNumber, bool Continued);

    /// <summary>
    /// Places groups left to right, three to a band, and continues on a new page
    /// when a band has no room left.
    /// </summary>
    private sealed class Layout
    {
        private readonly PdfDocument _doc;
        private readonly GroupListDocument _document;

        /// <summary>
        /// Largest size first. The fit methods take the first size that fits and fall back to the
        /// last one, so this must stay descending and non-empty.
        /// </summary>
        private static readonly double[] BaseNameSizes = { 10.5, 9.5, 8.5 };

        private readonly XFont _titleFont = new("Arial", 18, XFontStyleEx.Bold);
        private readonly XFont _labelFont = new("Arial", 14, XFontStyleEx.Regular);
        private readonly XFont _footerFont = new("Arial", 10.5, XFontStyleEx.Regular);
        private readonly XFont _legendFont = new("Arial", 8, XFontStyleEx.Italic);
        private XFont _barFont = null!;
        private XFont _inactiveBarFont = null!;
        private XFont _numberFont = null!;
        private double[] _nameSizes = BaseNameSizes;
        private readonly Dictionary<(GroupListRole Role, double Size), XFont> _nameFonts = new();
        private readonly Dictionary<double, XFont> _inactiveFonts = new();

        // Per-page state.
        private PdfPage _page = null!;
        private XGraphics _gfx = null!;
        private double _y;
        private double _scale = 1;

        private readonly XPen _rulePen = new(Rule, 0.6);
        private readonly XPen _inactiveRulePen = new(InactiveRule, 0.5);
        private readonly XPen _underlinePen = new(XColors.Black, 0.7);

        public Layout(PdfDocument doc, GroupListDocument document)
        {
            _doc = doc;
            _document = document;
        }

        private double PageWidth => _page.Width.Point;
        private double PageHeight => _page.Height.Point;
        private double ContentWidth => PageWidth - MarginLeft - MarginRight;
        /// <summary>
        /// On A4 (595.28 pt wide): (595.28 − 56 − 40) / 3 ≈ 166.4 pt per column. Two gutters assume
        /// exactly three columns.
        /// </summary>
        private double ColumnWidth => (ContentWidth - 2 * Gutter) / ColumnsPerBand;

        /// <summary>Page content top edge below header band and gap.<br/>
        /// HeaderTop + HeaderHeight + HeaderGap = 30 + 24 + 12 = 66 pt</summary>
        private double BandsTop => HeaderTop + HeaderHeight + HeaderGap;
        
        /// <summary>Lowest content line before footer
        /// (mirrors `.columns { bottom:22pt }` against footer).<br/>
        /// PageHeight − FooterHeight − 22</summary>
        private double ContentBottom => PageHeight - FooterHeight - 22;

        // Scaled geometry — the section heights match sluzba_v2.css at scale 1.
        private double BarHeight => BaseBarHeight * _scale;
        private double RowHeight => BaseRowHeight * _scale;
        private double InactiveBarHeight => BaseInactiveBarHeight * _scale;
        private double BandGap => BaseBandGap * _scale;

        public void Run()
        {
            NewPage();
            // FitScale reads ContentBottom, which depends on the page height, so a page must exist
            // first. The fonts are built after this because their sizes depend on the scale.
            _scale = FitScale();
            CreateScaledFonts();
            var queue = new Queue<Slot>();
            foreach (var block in _document.Blocks)
                queue.Enqueue(new Slot(block, 1, false));

            while (queue.Count > 0)
            {
                // A band holds up to three groups, side by side. A band that does not fit
                // the rest of the page moves to a fresh one; a group too tall even for a
                // fresh page is broken, and its rest opens the next page, in the original order.
                var band = new List<Slot>(ColumnsPerBand);
                while (band.Count < ColumnsPerBand && queue.Count > 0)
                    band.Add(queue.Dequeue());

                double height = 0;
                foreach (var s in band)
                    height = Math.Max(height, BlockHeight(s.Block));

                // Available height on an A4 page (841.89 pt tall): 841.89 − 30 − 22 − 66 ≈ 723.9
                // pt.
                bool fitsFreshPage = height <= ContentBottom - BandsTop;
                // Moves to a fresh page only when all three hold: the band overflows here,
                // something is already on this page, and the band would fit on an empty page. A
                // band too tall even for an empty page is drawn here and split by DrawBlock. The
                // `_y > BandsTop` test stops a run of blank pages.
                if (_y + height > ContentBottom && _y > BandsTop && fitsFreshPage)
                {
                    NewPage();
                }

                var leftovers = new List<Slot>();
                for (int i = 0; i < band.Count; i++)
                {
                    // For example, the third column starts at 28 + 2 × (166.4 + 20) ≈ 400.9 pt.
                    double cx = MarginLeft + i * (ColumnWidth + Gutter);
                    // Every column in a band starts at the same `_y`. The band's height is that of
                    // its tallest group.
                    var rest = DrawBlock(band[i], cx, _y);
                    if (rest is not null) leftovers.Add(rest);
                }

                if (leftovers.Count > 0)
                {
                    // Broken groups go first on the fresh page, remainder stays in order.
                    var withLeftovers = new List<Slot>(leftovers);
                    withLeftovers.AddRange(queue);
                    queue = new Queue<Slot>(withLeftovers);
                    NewPage();
                }
                else
                {
                    // Clamped so `_y` never passes ContentBottom. The gap is added after every
                    // band, including the last one on a page.
                    _y += Math.Min(height, ContentBottom - _y) + BandGap;
                }
            }
            // The last page's graphics is never replaced by NewPage, so it is released here.
            _gfx.Dispose();
        }

        // Starts a page with its header and footer.
        private void NewPage()
        {
            // Null on the first call. Afterwards it releases the previous page's graphics before a
            // new page is added.
            _gfx?.Dispose();
            _page = _doc.AddPage();
            // Size and orientation are set before FromPdfPage, so PageWidth and PageHeight read A4
            // values.
            _page.Size = PdfSharp.PageSize.A4;
            _page.Orientation = PdfSharp.PageOrientation.Portrait;
            
            _gfx = XGraphics.FromPdfPage(_page);
            DrawHeader();
            DrawFooter();
            _y = BandsTop;
        }

        private void DrawHeader()
        {
            // `.header { display:flex; justify-content:space-between }` — a heading on the left,
            // the congregation on the right.
            var rc = new XRect(MarginLeft, HeaderTop, ContentWidth, HeaderHeight);
            _gfx.DrawString(SheetTitle, _titleFont, XBrushes.Black,
                rc, XStringFormats.BottomLeft);
            if (!string.IsNullOrWhiteSpace(_document.CongregationLabel))
                _gfx.DrawString(_document.CongregationLabel, _labelFont, XBrushes.Black,
                    rc, XStringFormats.BottomRight);
        }

        private void DrawFooter()
        {
            // `.page__foot { display:flex; justify-content:space-between }`.
            var rc = new XRect(MarginLeft, PageHeight - FooterHeight - HeaderGap,
                ContentWidth, 14);
            string validFrom = "Obowiązuje od " +
                _document.ValidFrom.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

            _gfx.DrawString(validFrom, _footerFont, XBrushes.Black, rc, XStringFormats.BottomLeft);
            _gfx.DrawString(Legend, _legendFont, new XSolidBrush(Muted),
                rc, XStringFormats.BottomRight);
        }

        /// <summary>
        /// Shrinks the page only when the built sheet would not fit on one page,
        /// never below <see cref="MinScale"/>.
        /// </summary>
        private double FitScale()
        {
            var blocks = _document.Blocks;
            if (blocks.Count == 0) return 1;

            // Each band of three is as tall as its tallest group; the sheet is shrunk
            // only if all bands together would not fit.
            double total = 0;
            int rows = 0;
            for (int start = 0; start < blocks.Count; start += ColumnsPerBand)
            {
                double height = 0;
                for (int i = start; i < Math.Min(start + ColumnsPerBand, blocks.Count); i++)
                    height = Math.Max(height, BaseBlockHeight(blocks[i]));
                total += height;
                rows++;
            }
            // Gaps fall only between bands, so n bands add n − 1 gaps.
            total += (rows - 1) * BaseBandGap;

            double available = ContentBottom - BandsTop;
            if (total <= available) return 1;
            // For example, 900 pt of content gives 723.9 / 900 × 0.995 ≈ 0.80. The 0.995 leaves a
            // little slack so rounding cannot push the last row past ContentBottom. Below MinScale
            // the sheet is not shrunk further, and groups spill onto later pages instead.
            return Math.Max(MinScale, available / total * 0.995);
        }

        private void CreateScaledFonts()
        {
            _barFont = new XFont("Arial", 11 * _scale, XFontStyleEx.Bold);
            _inactiveBarFont = new XFont("Arial", 8.5 * _scale, XFontStyleEx.Bold);
            _numberFont = new XFont("Arial", 9.5 * _scale, XFontStyleEx.Regular);
            // The font caches are keyed by these scaled sizes.
            _nameSizes = BaseNameSizes.Select(size => size * _scale).ToArray();
        }

        private static double BaseBlockHeight(GroupListBlock block)
            => BaseBarHeight + block.Rows.Count * BaseRowHeight +
               (block.InactiveNames.Count > 0
                   ? BaseInactiveBarHeight + block.InactiveNames.Count * BaseRowHeight
                   : 0);

        private double BlockHeight(GroupListBlock block)
            => BaseBlockHeight(block) * _scale;

        /// <summary>
        /// Draws one group in a column. Returns the group's remainder when it does not fit.
        /// </summary>
        private Slot? DrawBlock(Slot slot, double x, double top)
        {
            var block = slot.Block;
            double y = top;
            double width = ColumnWidth;

            // The title gets a suffix on continuation.
            string title = block.Title.ToUpperInvariant() +
                           (slot.Continued ? ContinuedSuffix : "");

            // `.col-bar` — width 100%.
            DrawBar(x, y, width, title);
            y += BarHeight;

            int number = slot.FirstNumber;
            int placed = 0;
            foreach (var row in block.Rows)
            {
                // `.row { height:15pt; border-bottom:0.6pt solid }` — height is fixed.
                if (y + RowHeight > ContentBottom)
                    break;
                DrawRow(row, number, x, y, width);
                y += RowHeight;
                number++;
                placed++;
            }

            // A split inside the rows keeps the whole inactive list for the continuation.
            if (placed < block.Rows.Count)
            {
                // The remaining rows continue, with the inactives still to follow.
                return new Slot(new GroupListBlock(block.Title,
                        block.Rows.Skip(placed).ToList(), block.InactiveNames),
                    number, true);
            }

            // Status bottom line: skipped when empty, mirroring `.col.inactive.empty { .col-bar, .rows { display:none } }`.
            if (block.InactiveNames.Count == 0)
                return null;

            // Needs the bar and a row; otherwise the inactives move on with no rows
            // so the column never carries a lonely status bar.
            if (y + InactiveBarHeight + RowHeight > ContentBottom)
                return new Slot(new GroupListBlock(block.Title,
                        Array.Empty<GroupListRow>(), block.InactiveNames),
                    number, true);

            DrawInactiveBar(x, y, width);
            y += InactiveBarHeight;

            // Counts the names drawn so far. Skip uses it to build the remainder.
            int skipped = 0;
            foreach (var name in block.InactiveNames)
            {
                if (y + RowHeight > ContentBottom)
                    break;
                DrawInactiveRow(name, x, y, width);
                y += RowHeight;
                skipped++;
            }

            // The remainder carries no rows, so its continuation draws only the title bar and the
            // inactive names that were left out. The number stays unchanged.
            if (skipped < block.InactiveNames.Count)
                return new Slot(new GroupListBlock(block.Title,
                        Array.Empty<GroupListRow>(), block.InactiveNames.Skip(skipped).ToList()),
                    number, true);
            return null;
        }

        /// <summary>
        /// Purple title bar across the column, title left-aligned and vertically centred.
        /// </summary>
        private void DrawBar(double x, double y, double width, string title)
        {
            _gfx.DrawRectangle(new XSolidBrush(Purple), x, y, width, BarHeight);

            _gfx.DrawString(title, _barFont, XBrushes.White,
                new XRect(x + BarPad, y, width - HeaderGap, BarHeight), XStringFormats.CenterLeft);
        }

        private void DrawRow(GroupListRow row, int number, double x, double y, double width)
        {
            // Number cell: right-aligned before name.
            _gfx.DrawString(number.ToString(CultureInfo.InvariantCulture),
                _numberFont, new XSolidBrush(NumberInk),
                new XRect(x, y, NumberCellWidth - 4, RowHeight), XStringFormats.CenterRight);

            // `.num { border-right:0.6pt solid }` — right edge of cell.
            _gfx.DrawLine(_rulePen, x + NumberCellWidth, y, x + NumberCellWidth, y + RowHeight);

            double nameX = x + NumberCellWidth + NamePad;
            double maxWidth = width - NumberCellWidth - NamePad - 3;
            var (text, font) = FitName(row.Name, row.Role, maxWidth);

            // `.name__txt` left-aligned centred on row.
            _gfx.DrawString(text, font, XBrushes.Black, new XRect(nameX, y, maxWidth, RowHeight), XStringFormats.CenterLeft);

            // Assistants: underline the name text only, not the full cell.
            if (row.Role == GroupListRole.Assistant)
            {
                // Measured on the text actually drawn, which may be truncated, so the underline
                // ends where the text does.
                double textWidth = _gfx.MeasureString(text, font).Width;
                // Puts the line just below the text centre. At 10.5 pt it is 4.41 pt below the
                // middle of the row.
                double linY = y + RowHeight / 2 + font.Size * 0.42;
                _gfx.DrawLine(_underlinePen, nameX, linY, nameX + textWidth, linY);
            }

            // `.row { border-bottom:0.6pt solid #8a8a8a }` — bottom edge only.
            _gfx.DrawLine(_rulePen, x, y + RowHeight, x + width, y + RowHeight);
        }

        /// <summary>
        /// Grey status bar across the column, text left-aligned and vertically centred.
        /// </summary>
        private void DrawInactiveBar(double x, double y, double width)
        {
            _gfx.DrawRectangle(new XSolidBrush(InactiveBar), x, y, width, InactiveBarHeight);

            _gfx.DrawString(InactiveBarTitle, _inactiveBarFont,
                new XSolidBrush(InactiveBarInk),
                new XRect(x + BarPad, y, width - HeaderGap, InactiveBarHeight), XStringFormats.CenterLeft);
        }

        private void DrawInactiveRow(string name, double x, double y, double width)
        {
            double nameX = x + InactiveIndent;
            double maxWidth = width - InactiveIndent - 3;
            var (text, font) = FitInactiveName(name, maxWidth);

            // `.col.inactive .name__txt` — italic text.
            _gfx.DrawString(text, font, new XSolidBrush(InactiveInk),
                new XRect(nameX, y, maxWidth, RowHeight), XStringFormats.CenterLeft);

            // `.col.inactive .row { border-bottom:0.5pt solid rgba(0,0,0,.25) }`.
            _gfx.DrawLine(_inactiveRulePen, x, y + RowHeight, x + width, y + RowHeight);
        }

        private (string, XFont) FitName(string name, GroupListRole role, double maxWidth)
        {
            var style = role == GroupListRole.Overseer ? XFontStyleEx.Bold : XFontStyleEx.Regular;
            XFont? font = null;
            foreach (double size in _nameSizes)
            {
                font = NameFont(role, size, style);
                if (_gfx.MeasureString(name, font).Width <= maxWidth)
                    return (name, font);
            }

            // Even the smallest size is too wide: the name is cut with an ellipsis.
            return (Truncate(name, font!, maxWidth), font!);
        }

        private (string, XFont) FitInactiveName(string name, double maxWidth)
        {
            XFont? font = null;
            foreach (double size in _nameSizes)
            {
                if (!_inactiveFonts.TryGetValue(size, out font))
                {
                    font = new XFont("Arial", size, XFontStyleEx.Italic);
                    _inactiveFonts[size] = font;
                }
                if (_gfx.MeasureString(name, font).Width <= maxWidth)
                    return (name, font);
            }
            return (Truncate(name, font!, maxWidth), font!);
        }

        private XFont NameFont(GroupListRole role, double size, XFontStyleEx style)
        {
            // Overseers get their own bold font; everyone else shares the regular one.
            var key = (role == GroupListRole.Overseer ? GroupListRole.Overseer : default(GroupListRole), size);
            if (!_nameFonts.TryGetValue(key, out var font))
            {
                font = new XFont("Arial", size, style);
                _nameFonts[key] = font;
            }
            return font;
        }

        private string Truncate(string text, XFont font, double maxWidth)
        {
            // Null or empty text, and text that already fits, come back unchanged.
            if (string.IsNullOrEmpty(text) || _gfx.MeasureString(text, font).Width <= maxWidth)
                return text;
            // Drops one character at a time until the text plus the ellipsis fits. Long names cost
            // one measurement per character removed.
            for (int cut = text.Length - 1; cut > 0; cut--)
            {
                // TrimEnd keeps a space from sitting before the ellipsis.
                string shorter = text[..cut].TrimEnd() + "…";
                if (_gfx.MeasureString(shorter, font).Width <= maxWidth)
                    return shorter;
            }
            // Reached when even one character plus the ellipsis is too wide.
            return "…";
        }
    }
}
