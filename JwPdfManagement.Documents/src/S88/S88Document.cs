using System.Collections.Frozen;
using JwPdfManagement.Pdf;

namespace JwPdfManagement.Documents.S88;

/// <summary>
/// Typed wrapper around an S-88-P "Accumulated Monthly Meeting Records"
/// PDF: two meetings (midweek + weekend), with two service-year columns per
/// meeting (four total).
/// </summary>
/// <remarks>
/// The <see cref="Midweek"/> and <see cref="Weekend"/> sections are exposed
/// with stable, name-based semantics. Use <see cref="S88YearColumn.MeetingType"/>
/// for confirming which meeting type a column belongs to.
/// </remarks>
public sealed class S88Document : JwPdfDocument
{
    private readonly S88FormVersion _version;
    private readonly S88MeetingSection _midweek;
    private readonly S88MeetingSection _weekend;

    private S88Document(IPdfFieldAccessor accessor)
        : base(accessor)
    {
        // Always the single S-88 map. Field names are used even when DetectVersion reports
        // Unknown, so an unrecognized PDF fails only when a missing field is touched.
        var fieldMap = S88FieldMap.Detect(accessor);
        _version = S88FieldMap.DetectVersion(accessor);

        // Both sections share this document and map. Each builds its columns eagerly, but no field
        // is read until a property is accessed.
        _midweek = new S88MeetingSection(this, S88MeetingType.Midweek, fieldMap);
        _weekend = new S88MeetingSection(this, S88MeetingType.Weekend, fieldMap);
    }

    /// <summary>
    /// Opens an existing S-88-P PDF from <paramref name="filePath"/>. The
    /// file is not modified until <see cref="JwPdfDocument.Save()"/> or
    /// <see cref="JwPdfDocument.SaveAs(string)"/> is called.
    /// </summary>
    public static S88Document Open(string filePath)
    {
        var accessor = PdfSharpFieldAccessor.Open(filePath);
        // If the constructor throws, the accessor is disposed here so the opened PDF is not
        // leaked. On success, ownership passes to the document.
        try
        {
            return new S88Document(accessor);
        }
        catch
        {
            accessor.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Opens an existing S-88-P PDF from <paramref name="stream"/>. The
    /// stream is not modified until <see cref="JwPdfDocument.SaveAs(Stream)"/>
    /// is called with a writable stream.
    /// </summary>
    public static S88Document Open(Stream stream)
    {
        var accessor = PdfSharpFieldAccessor.Open(stream);
        try
        {
            return new S88Document(accessor);
        }
        catch
        {
            accessor.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Creates a new S-88-P document from the bundled form template.
    /// Nothing is written to disk until <see cref="JwPdfDocument.SaveAs(string)"/>
    /// or <see cref="JwPdfDocument.SaveAs(Stream)"/> is called.
    /// </summary>
    public static S88Document Create(S88FormVersion version = S88FormVersion.Current)
    {
        // The template stream is disposed when Create returns, so the accessor must not depend on
        // it after Open returns.
        using var stream = S88Templates.OpenTemplate(version);
        var accessor = PdfSharpFieldAccessor.Open(stream);

        try
        {
            return new S88Document(accessor);
        }
        catch
        {
            accessor.Dispose();
            throw;
        }
    }

    /// <summary>The detected S-88-P edition (<see cref="S88FormVersion.Unknown"/> if no layout was recognized).</summary>
    public S88FormVersion Version => _version;
    
    /// <summary>A lightweight, label-oriented version string for the detected edition.</summary>
    public string VersionLabel => _version switch
    {
        S88FormVersion.Current => "S-88-P",
        _ => string.Empty,
    };

    /// <summary>The midweek meeting record section.</summary>
    public S88MeetingSection Midweek => _midweek;

    /// <summary>The weekend meeting record section.</summary>
    public S88MeetingSection Weekend => _weekend;

    /// <summary>Gets a meeting section by <see cref="S88MeetingType"/>.</summary>
    public S88MeetingSection this[S88MeetingType meetingType] =>
        meetingType switch
        {
            S88MeetingType.Midweek => _midweek,
            S88MeetingType.Weekend => _weekend,
            _ => throw new ArgumentOutOfRangeException(nameof(meetingType), meetingType, "Unknown meeting type."),
        };
}
