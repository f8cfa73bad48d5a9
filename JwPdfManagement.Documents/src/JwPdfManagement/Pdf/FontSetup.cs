/*
 * Installs one PDFsharp font resolver for the whole process, and only if none is installed yet.
 * The resolver maps each requested family to a sans or a monospace list of candidate fonts. It
 * looks these up, on first use, in a case-insensitive index of the .ttf files found under the
 * usual Windows, Linux and macOS font folders. The face name it returns is the font file's full
 * path, which GetFont then reads.
 */
using PdfSharp.Fonts;

namespace JwPdfManagement.Pdf;

/// <summary>
/// Installs the shared PDFsharp font resolver, which finds the fonts the PDF code asks for
/// (Arial, Courier New) or a metric look-alike with Polish letters among the machine's fonts.
/// PDFsharp needs it before any XFont is made, form fields included.
/// </summary>
public static class FontSetup
{
    /// <summary>
    /// Serialises concurrent first calls so that only one resolver is ever assigned.
    /// </summary>
    private static readonly Lock Gate = new();

    public static void EnsureInstalled()
    {
        lock (Gate)
        {
            // ??= keeps any resolver already set, including one installed by other code, so
            // repeated calls do nothing.
            GlobalFontSettings.FontResolver ??= new SystemFontResolver();
        }
    }

    /// <summary>
    /// Resolves the requested family, weight and style to a font file path.
    /// </summary>
    private sealed class SystemFontResolver : IFontResolver
    {
        // Each row: regular, bold, italic, bold italic file names of one font, most wanted first.
        private static readonly string[][] Sans =
        [
            ["arial", "arialbd", "ariali", "arialbi"],
            ["LiberationSans-Regular", "LiberationSans-Bold", "LiberationSans-Italic", "LiberationSans-BoldItalic"],
            ["DejaVuSans", "DejaVuSans-Bold", "DejaVuSans-Oblique", "DejaVuSans-BoldOblique"],
        ];

        private static readonly string[][] Mono =
        [
            ["cour", "courbd", "couri", "courbi"],
            ["LiberationMono-Regular", "LiberationMono-Bold", "LiberationMono-Italic", "LiberationMono-BoldItalic"],
            ["DejaVuSansMono", "DejaVuSansMono-Bold", "DejaVuSansMono-Oblique", "DejaVuSansMono-BoldOblique"],
        ];

        /// <summary>
        /// The font folders are scanned once, on first use of this resolver, and the result is
        /// reused for every later lookup.
        /// </summary>
        private readonly Lazy<Dictionary<string, string>> _files = new(FindFontFiles);

        public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic)
        {
            // Any family whose name contains "Courier" or "Mono" uses the Mono rows. Everything
            // else, whatever its name, falls back to the Sans rows.
            var isMono = familyName.Contains("Courier", StringComparison.OrdinalIgnoreCase)
                || familyName.Contains("Mono", StringComparison.OrdinalIgnoreCase);
            foreach (var names in isMono ? Mono : Sans)
            {
                // The index picks the style column: regular 0, bold 1, italic 2, bold italic 3.
                // For example, bold and italic give 1 + 2 = 3.
                if (_files.Value.TryGetValue(names[(bold ? 1 : 0) + (italic ? 2 : 0)], out var styled))
                {
                    return new FontResolverInfo(styled);
                }

                // If a family has its regular file but not the wanted style, that family is used
                // with simulated bold or italic. The next row is not tried for a real styled file.
                if (_files.Value.TryGetValue(names[0], out var regular))
                {
                    return new FontResolverInfo(regular, bold, italic);
                }
            }

            // Returned only when no row has even its regular file.
            return null;
        }

        /// <summary>
        /// faceName is the full path stored by ResolveTypeface, so this reads the font file
        /// directly.
        /// </summary>
        public byte[]? GetFont(string faceName) => File.ReadAllBytes(faceName);

        private static Dictionary<string, string> FindFontFiles()
        {
            var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // SpecialFolder.Fonts can come back as an empty string on some platforms, and the
            // Where below drops it. Folders that do not exist are skipped too.
            string[] folders =
            [
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(home, ".local/share/fonts"),
                "/Library/Fonts", "/System/Library/Fonts", Path.Combine(home, "Library/Fonts"),
            ];
            var files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Folder order matters: the system font folder is searched first, then the Linux and
            // macOS folders.
            foreach (var folder in folders.Where(f => f.Length > 0 && Directory.Exists(f)))
            {
                // Only .ttf files are indexed, matched case-insensitively and searched through
                // subfolders. Other font file types are never found.
                foreach (var file in Directory.EnumerateFiles(folder, "*.ttf", new EnumerationOptions { RecurseSubdirectories = true, MatchCasing = MatchCasing.CaseInsensitive }))
                {
                    // TryAdd keeps the first path seen for a file name, so an earlier folder wins
                    // over a later one. The keys ignore case, so "Arial" also matches a lookup for
                    // "arial".
                    files.TryAdd(Path.GetFileNameWithoutExtension(file), file);
                }
            }

            return files;
        }
    }
}
