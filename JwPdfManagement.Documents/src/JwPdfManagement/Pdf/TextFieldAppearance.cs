using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using PdfSharp.Pdf;

namespace JwPdfManagement.Pdf;

/// <summary>
/// Writes the normal appearance (/AP /N) of a text-field widget built by hand, so a viewer that
/// does not regenerate appearances (/NeedAppearances false) still shows the value. The text is
/// drawn in Helvetica 8 pt (the widgets' /DA), WinAnsi with the Polish letters added through
/// /Differences; /Q 1 centres it and the multiline flag (4096) keeps the value's line breaks.
/// </summary>
public static class TextFieldAppearance
{
    private const double FontSize = 8;
    private const double LineHeight = 9.5;

    /// <summary>Polish letters outside Latin-1 at their Windows-1250 codes, and the WinAnsi dashes and quotes.</summary>
    private static readonly (char Char, byte Code, string Glyph)[] Polish =
    [
        ('„', 0x84, "/quotedblbase"), ('…', 0x85, "/ellipsis"), ('”', 0x94, "/quotedblright"),
        ('–', 0x96, "/endash"), ('—', 0x97, "/emdash"),
        ('Ś', 0x8C, "/Sacute"), ('Ź', 0x8F, "/Zacute"), ('ś', 0x9C, "/sacute"), ('ź', 0x9F, "/zacute"),
        ('Ł', 0xA3, "/Lslash"), ('Ą', 0xA5, "/Aogonek"), ('Ż', 0xAF, "/Zdotaccent"), ('ł', 0xB3, "/lslash"),
        ('ą', 0xB9, "/aogonek"), ('ż', 0xBF, "/zdotaccent"), ('Ć', 0xC6, "/Cacute"), ('Ę', 0xCA, "/Eogonek"),
        ('Ń', 0xD1, "/Nacute"), ('ć', 0xE6, "/cacute"), ('ę', 0xEA, "/eogonek"), ('ń', 0xF1, "/nacute"),
    ];

    private static readonly ConditionalWeakTable<PdfDocument, PdfDictionary> Fonts = new();

    public static void Render(PdfDocument doc, PdfDictionary widget, string? value)
    {
        ArgumentNullException.ThrowIfNull(doc);
        ArgumentNullException.ThrowIfNull(widget);
        var rect = widget.Elements.GetArray("/Rect")!;
        double RectAt(int i) => rect.Elements.GetReal(i);
        double w = Math.Abs(RectAt(2) - RectAt(0)), h = Math.Abs(RectAt(3) - RectAt(1));
        var multiline = (widget.Elements.GetInteger("/Ff") & 4096) != 0;
        var center = widget.Elements.GetInteger("/Q") == 1;

        var lines = (value ?? "").Replace("\r", "").Split('\n');
        if (!multiline) lines = [string.Join(" ", lines)];
        var content = new MemoryStream();
        void Put(string s) => content.Write(Encoding.ASCII.GetBytes(s));
        Put($"/Tx BMC q 1 1 {F(w - 2)} {F(h - 2)} re W n BT /Helv {F(FontSize)} Tf 0 g\n");
        // A single line sits in the middle of the box; several lines start at its top.
        var y = multiline ? h - 2 - FontSize : (h - FontSize) / 2 + 1.5;
        foreach (var line in lines)
        {
            var x = center ? Math.Max(2, (w - line.Length * FontSize * 0.5) / 2) : 2;
            Put($"1 0 0 1 {F(x)} {F(y)} Tm (");
            foreach (var b in Encode(line))
            {
                if (b is (byte)'(' or (byte)')' or (byte)'\\') content.WriteByte((byte)'\\');
                content.WriteByte(b);
            }
            Put(") Tj\n");
            y -= LineHeight;
        }
        Put("ET Q EMC");

        var form = new PdfDictionary(doc);
        form.Elements["/Type"] = new PdfName("/XObject");
        form.Elements["/Subtype"] = new PdfName("/Form");
        var bbox = new PdfArray(doc, new PdfReal(0), new PdfReal(0), new PdfReal(w), new PdfReal(h));
        form.Elements["/BBox"] = bbox;
        var fonts = new PdfDictionary(doc);
        fonts.Elements["/Helv"] = Fonts.GetValue(doc, CreateFont).Reference;
        var resources = new PdfDictionary(doc);
        resources.Elements["/Font"] = fonts;
        form.Elements["/Resources"] = resources;
        form.CreateStream(content.ToArray());
        doc.Internals.AddObject(form);

        var ap = new PdfDictionary(doc);
        ap.Elements["/N"] = form.Reference;
        widget.Elements["/AP"] = ap;
    }

    private static PdfDictionary CreateFont(PdfDocument doc)
    {
        var differences = new PdfArray(doc);
        foreach (var (_, code, glyph) in Polish)
        {
            differences.Elements.Add(new PdfInteger(code));
            differences.Elements.Add(new PdfName(glyph));
        }
        var encoding = new PdfDictionary(doc);
        encoding.Elements["/Type"] = new PdfName("/Encoding");
        encoding.Elements["/BaseEncoding"] = new PdfName("/WinAnsiEncoding");
        encoding.Elements["/Differences"] = differences;
        var font = new PdfDictionary(doc);
        font.Elements["/Type"] = new PdfName("/Font");
        font.Elements["/Subtype"] = new PdfName("/Type1");
        font.Elements["/BaseFont"] = new PdfName("/Helvetica");
        font.Elements["/Encoding"] = encoding;
        doc.Internals.AddObject(font);
        return font;
    }

    /// <summary>Latin-1 characters keep their code, the ones in the table take theirs, anything else is '?'.</summary>
    private static IEnumerable<byte> Encode(string text)
    {
        foreach (var c in text)
        {
            var polish = Array.FindIndex(Polish, p => p.Char == c);
            yield return polish >= 0 ? Polish[polish].Code : c is >= ' ' and <= 'ÿ' and not (>= '\x7f' and < '\xa0') ? (byte)c : (byte)'?';
        }
    }

    private static string F(double v) => v.ToString("0.##", CultureInfo.InvariantCulture);
}
