using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Extraction;

/// <summary>
/// The single extractor entry point: routes a file to the format-specific extractor, inheriting the
/// registry's guards (missing before NotSupported — these are internal jobs once scanning runs, so a
/// dangling file must surface as <see cref="FileNotFoundException"/> not the extension — file-size limit
/// before reading a byte) and the per-unit defense cap.
/// </summary>
public sealed class DocumentTextExtractorRegistry : IDocumentTextExtractor
{
    /// <summary>
    /// The 50 MB limit is checked against the file length before any extractor opens the file.
    /// </summary>
    private const long MaxFileSizeBytes = 50L * 1024 * 1024;
    private const int MaxUnitTextLength = 2 * 1024 * 1024;
    private const string TruncationMarker = "[…]";

    private readonly IReadOnlyList<IDocumentTextExtractor> _extractors;

    public DocumentTextExtractorRegistry()
        : this(new PlainTextExtractor(), new OpenXmlWordExtractor(), new OpenXmlPresentationExtractor(),
            new ExcelTextExtractor(), new OpenDocumentExtractor())
    {
    }

    /// <summary>
    /// The list is kept in the given order and FirstOrDefault picks the earliest match, so an
    /// earlier extractor wins when two accept the same extension.
    /// </summary>
    internal DocumentTextExtractorRegistry(params IDocumentTextExtractor[] extractors)
    {
        _extractors = extractors;
    }

    public bool CanHandle(DocumentKind kind, string extension) =>
        _extractors.Any(extractor => extractor.CanHandle(kind, extension));

    public IReadOnlyList<ExtractedUnit> Extract(string path, CancellationToken ct)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(path);

        var extension = SupportedDocumentFormats.NormalizeExtension(path);
        // The result of TryGetKind is ignored; an unknown kind is still passed on, and extractors
        // here route by extension alone.
        SupportedDocumentFormats.TryGetKind(path, out var kind);

        // FileInfo.Length throws FileNotFoundException for a missing file, which puts this check
        // ahead of the NotSupported check.
        var size = new FileInfo(path).Length;
        if (size > MaxFileSizeBytes)
        {
            throw new InvalidOperationException(
                $"The file is too large to extract text from ({size / 1_048_576} MB); the limit is {MaxFileSizeBytes / 1_048_576} MB.");
        }

        var extractor = _extractors.FirstOrDefault(e => e.CanHandle(kind, extension))
            ?? throw new NotSupportedException($"No text extractor handles '.{extension}'.");

        // Truncation is applied per unit, so a workbook with several sheets may exceed the cap in
        // total.
        return extractor.Extract(path, ct).Select(Truncate).ToList();
    }

    private static ExtractedUnit Truncate(ExtractedUnit unit) =>
        unit.Text.Length > MaxUnitTextLength
            ? unit with { Text = string.Concat(unit.Text.AsSpan(0, MaxUnitTextLength), TruncationMarker) }
            : unit;
}
