/*
 * Renders one visit sheet to an A4 PDF. Lines flattens the sheet model into text lines, each
 * marked as a heading or an entry. Write draws the title and subtitle, then the lines from top to
 * bottom, indenting entries by 10 points and adding 6 points before each heading. NewPage disposes
 * the previous graphics, adds an A4 page and resets y to the top margin. When a password is given
 * it becomes both the user and the owner password.
 */
using System.Globalization;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;

/// <summary>
/// Prints one visit sheet as an A4 PDF: title, overseer and assistant, then the sections
/// (pioneers with their goal figures, publishers, irregular, auxiliary pioneers by month,
/// cared-for inactive), breaking to a new page as needed. A password encrypts the file.
/// </summary>
internal static class CoVisitPdfWriter
{
    /// <summary>
    /// Margin is used as the left edge, the top start and the bottom limit. LineHeight is the
    /// vertical step per line.
    /// </summary>
    private const double Margin = 40;
    private const double LineHeight = 14;

    /// <summary>
    /// Installs the font resolver once, before any XFont in Write is created.
    /// </summary>
    static CoVisitPdfWriter()
    {
        PdfFontResolverInstaller.EnsureInstalled();
    }

    public static void Write(string path, CoVisitFile file, string? password)
    {
        var lines = Lines(file);
        using var document = new PdfDocument();
        document.Info.Title = file.Title;
        var title = new XFont("Arial", 16, XFontStyleEx.Bold);
        var heading = new XFont("Arial", 11, XFontStyleEx.Bold);
        var body = new XFont("Arial", 10, XFontStyleEx.Regular);

        XGraphics? gfx = null;
        double y = 0;
        PdfPage page = null!;
        // A local function that shares gfx, page and y with the drawing loop, so drawing continues
        // on the new page.
        void NewPage()
        {
            gfx?.Dispose();
            page = document.AddPage();
            page.Size = PageSize.A4;
            gfx = XGraphics.FromPdfPage(page);
            y = Margin;
        }

        NewPage();
        // Text is drawn at y plus an offset near the font size, so y tracks the top of each line
        // rather than its baseline.
        gfx!.DrawString(file.Title, title, XBrushes.Black, Margin, y + 12);
        y += 22;
        gfx.DrawString(file.Subtitle, body, XBrushes.Black, Margin, y + 10);
        y += 24;
        foreach (var (text, isHeading) in lines)
        {
            // The check happens before the heading gap is added. Example: A4 is about 842 points
            // high, so with the margin of 40 a line at y = 790 breaks, because 790 + 14 exceeds
            // about 802.
            if (y + LineHeight > page.Height.Point - Margin)
                NewPage();
            if (isHeading)
                y += 6;
            gfx!.DrawString(text, isHeading ? heading : body, XBrushes.Black, Margin + (isHeading ? 0 : 10), y + 10);
            y += LineHeight;
        }

        // The last page's graphics are disposed before the security settings are applied and the
        // document is saved.
        gfx?.Dispose();
        if (!string.IsNullOrEmpty(password))
        {
            document.SecuritySettings.UserPassword = password;
            document.SecuritySettings.OwnerPassword = password;
        }

        document.Save(path);
    }

    /// <summary>The sheet's text lines, each marked as a section heading or an entry.</summary>
    internal static List<(string Text, bool IsHeading)> Lines(CoVisitFile file)
    {
        var lines = new List<(string, bool)>();
        // An empty section is dropped, heading included. Otherwise the heading carries the entry
        // count in parentheses, followed by the entries.
        void Section(string heading, IEnumerable<string> entries)
        {
            var list = entries.ToList();
            if (list.Count == 0)
                return;
            lines.Add(($"{heading} ({list.Count})", true));
            lines.AddRange(list.Select(e => (e, false)));
        }

        if (file.Overseer is not null)
            lines.Add(("Nadzorca grupy: " + file.Overseer.DisplayName, false));
        if (file.Assistant is not null)
            lines.Add(("Pomocnik: " + file.Assistant.DisplayName, false));

        // The goal text appears only when a pioneer has a goal and the sheet shows either stats or
        // goals. Otherwise only the name is printed. Example: 120 of 300 hours at 40% prints the
        // name, the span, then 120 / 300 and (40%).
        Section("Pionierzy stali", file.Members.Where(m => m.IsRegularPioneer).Select(m => m.Goal is { } g && (file.ShowPioneerStats || file.ShowPioneerGoals)
            ? string.Format(CultureInfo.InvariantCulture, "{0} ({1}): {2} / {3} godz. ({4}%)", m.DisplayName, g.SpanLabel, g.CurrentHours, g.GoalHours, g.Percent)
            : m.DisplayName));
        // This section lists every member, including the pioneers and irregular members also
        // listed in other sections.
        Section("Głosiciele", file.Members.Select(m => m.DisplayName));
        Section("Nieregularni", file.Members.Where(m => m.IsIrregular).Select(m => m.DisplayName));
        // Maps keys to names over the members and the cared-for inactive. ToDictionary throws if
        // the same key appears twice in those two lists.
        var names = file.Members.Concat(file.CaredForInactive).ToDictionary(m => m.Key, m => m.DisplayName, StringComparer.Ordinal);
        // Keys missing from the map are skipped, so a month can print its label with fewer names
        // than its key list.
        Section("Pionierzy pomocniczy", file.AuxiliaryPioneersByMonth.Select(month =>
            month.MonthLabel + ": " + string.Join(", ", month.MemberKeys.Where(names.ContainsKey).Select(k => names[k]))));
        // The last service year suffix needs both the sheet flag and a known year for that person.
        Section("Nieczynni pod opieką", file.CaredForInactive.Select(m => file.ShowLastServiceYear && m.LastServiceYear is int year
            ? $"{m.DisplayName} (ostatnio w służbie: {year.ToString(CultureInfo.InvariantCulture)})"
            : m.DisplayName));
        return lines;
    }
}
