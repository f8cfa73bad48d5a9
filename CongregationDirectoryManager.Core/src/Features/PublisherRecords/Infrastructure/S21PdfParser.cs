using System.Collections.Immutable;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// The S-21 adapter (AD-2/AD-3): turns one S-21 PDF into a <see cref="ParsedPublisher"/> using
/// JwPdfManagement's typed <see cref="S21Document"/>.
///
/// S-21 PDFs are fillable forms, so every value is read via named-field access — no guessing
/// which text line means what (AD-2). The adapter is pure (no Core ports), deterministic, and
/// folds the raw names to title case at the outer edge before they reach the domain (AD-16).
/// </summary>
public static class S21PdfParser
{
    /// <summary>The S-21 file-name pattern a publishers root is scanned with.</summary>
    public const string FilePattern = "S-21_*.pdf";

    /// <summary>
    /// Parses the S-21 PDF at <paramref name="pdfPath"/> (a file under
    /// <paramref name="rootDirectory"/>) into a <see cref="ParsedPublisher"/>; the display name
    /// is folded at this outer edge (AD-16).
    /// A PDF whose Service Year cannot be parsed throws — that record has no column to land in.
    /// </summary>
    public static ParsedPublisher Parse(string pdfPath, string rootDirectory)
    {
        ArgumentException.ThrowIfNullOrEmpty(pdfPath);
        ArgumentException.ThrowIfNullOrEmpty(rootDirectory);

        // The document is disposed when Parse returns, so every field, the twelve months included,
        // is read inside this scope.
        using var document = S21Document.Open(pdfPath);

        var displayName = BuildDisplayName(pdfPath, document.PublisherName);
        var relativeGroupPath = BuildRelativeGroupPath(pdfPath, rootDirectory);
        // A bad Service Year fails the whole file with a FormatException that names the path.
        var serviceYear = ParseServiceYearOrThrow(document.ServiceYear, pdfPath);

        return new ParsedPublisher(
            IdentityHash: PublisherIdentity.ComputeHash(document.PublisherName, document.DateOfBirth, document.DateOfBaptism),
            DisplayName: displayName,
            RelativeGroupPath: relativeGroupPath,
            PersonName: document.PublisherName,
            DateOfBirth: document.DateOfBirth,
            DateOfBaptism: document.DateOfBaptism,
            Gender: document.Gender,
            ServiceYear: serviceYear,
            ServiceYearRaw: document.ServiceYear,
            FormVersion: document.Version,
            Hope: document.Hope,
            Appointments: document.Appointments,
            TotalHours: document.TotalHours,
            TotalRemarks: document.TotalRemarks,
            SourcePdfPath: pdfPath,
            Months: BuildMonths(document));
    }

    /// <summary>
    /// The display name: the folded person name swapped to first-last word order when present,
    /// otherwise the folded file base name. Both folded here, at the outer edge (AD-16).
    /// </summary>
    public static string BuildDisplayName(string pdfPath, string rawName)
    {
        var fromName = FoldPersonNameToDisplayName(rawName);
        if (fromName is not null)
            return fromName;

        var baseName = Path.GetFileNameWithoutExtension(pdfPath);
        // Example: "S-21_Doe_Jane_2.pdf" loses the prefix, then the numeric "_2", then swaps to
        // "Jane Doe" before title-casing.
        if (baseName.StartsWith("S-21_", StringComparison.OrdinalIgnoreCase))
            baseName = baseName[5..];

        var trailingNumber = baseName.LastIndexOf('_');
        // An index above zero keeps a leading underscore. Only a tail that parses as an int is
        // dropped.
        if (trailingNumber > 0 && int.TryParse(baseName[(trailingNumber + 1)..], out _))
            baseName = baseName[..trailingNumber];

        // There are at most two parts, so further underscores stay in the second one:
        // "Doe_Jane_Ann" becomes "Jane_Ann Doe".
        var parts = baseName.Split('_', 2, StringSplitOptions.RemoveEmptyEntries);
        return parts.Length == 2
            ? (parts[1] + " " + parts[0]).ToTitleCase()
            : baseName.ToTitleCase();
    }

    /// <summary>
    /// The display fold of a raw person name (<c>Last First</c> →
    /// <c>First Last</c>): name parts swapped to first-last order, then title-cased. Null for
    /// an empty name, which falls back to the file base name. This is the single fold shared by
    /// the parse-time display name and the store's same-name-differing-identity recompute.
    /// </summary>
    public static string? FoldPersonNameToDisplayName(string rawName)
        => string.IsNullOrWhiteSpace(rawName)
            ? null
            : SwapNameParts(rawName).ToTitleCase();

    /// <summary>
    /// The path of the file's folder relative to the root, with forward slashes. A file
    /// directly in the root yields the empty path.
    /// </summary>
    public static string BuildRelativeGroupPath(string pdfPath, string rootDirectory)
    {
        // GetDirectoryName is null only for a root path, and the fallback then yields the empty
        // path.
        var directory = Path.GetDirectoryName(pdfPath) ?? rootDirectory;
        var relativePath = Path.GetRelativePath(rootDirectory, directory);
        // GetRelativePath returns "." for the root itself. Backslashes become forward slashes so
        // stored paths match across platforms.
        return relativePath == "." ? "" : relativePath.Replace('\\', '/');
    }

    /// <summary>
    /// Parses the raw Service Year form value (AD-15). Throws when unparseable.
    /// </summary>
    internal static int ParseServiceYearOrThrow(string raw, string pdfPath)
    {
        if (!ServiceYearParsing.TryParseServiceYear(raw, out var year))
            throw new FormatException($"Unparseable service year '{raw}' in {pdfPath}");

        return year;
    }

    // The display name spells "first last" while S-21 stores "<last> <first>".
    private static string SwapNameParts(string name)
    {
        // Only the first space splits, so "Doe Jane Ann" becomes "Jane Ann Doe". A single word
        // comes back untrimmed.
        var parts = name.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        return parts.Length == 2 ? $"{parts[1]} {parts[0]}" : name;
    }

    // The S-21 store holds the twelve service months in order.
    private static ImmutableArray<MonthlyRecord> BuildMonths(S21Document doc)
    {
        // Capacity equals the month count because MoveToImmutable throws unless the builder is
        // exactly full.
        var builder = ImmutableArray.CreateBuilder<MonthlyRecord>(ServiceMonthNames.All.Length);
        foreach (var month in ServiceMonthNames.All)
        {
            var record = doc.GetMonth(month);
            // The form yields only two participation values here, and an unchecked box reads as
            // NotRecorded.
            builder.Add(new MonthlyRecord(
                month,
                ServiceMonthNames.Map[month],
                record.ParticipatedInMinistry
                    ? ServiceParticipation.Participated
                    : ServiceParticipation.NotRecorded,
                record.BibleStudies,
                record.AuxiliaryPioneer,
                record.Hours,
                record.Remarks));
        }

        return builder.MoveToImmutable();
    }
}
