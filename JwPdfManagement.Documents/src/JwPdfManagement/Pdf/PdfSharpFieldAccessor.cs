/*
 * Reads and writes the named text and check box fields of a PDF form held in memory. Both Open
 * overloads load the whole source into a memory buffer and remember where it came from. Save
 * writes back to that source, while SaveAs writes to any path or stream. Every setter also flags
 * the form so that viewers redraw the field appearances. The accessor owns the PDFsharp document
 * and disposes it.
 */
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.IO;

namespace JwPdfManagement.Pdf;

/// <summary>
/// <see cref="IPdfFieldAccessor"/> over the AcroForm fields of a PDFsharp document.
/// </summary>
public sealed class PdfSharpFieldAccessor : IPdfFieldAccessor
{
    private readonly PdfDocument _document;
    private readonly string? _sourcePath;
    private readonly Stream? _sourceStream;

    private PdfSharpFieldAccessor(PdfDocument document, string? sourcePath, Stream? sourceStream)
    {
        // PDFsharp makes an XFont for every text field it wraps, so fonts must resolve first.
        FontSetup.EnsureInstalled();
        _document = document;
        _sourcePath = sourcePath;
        _sourceStream = sourceStream;
    }

    public static IPdfFieldAccessor Open(string filePath)
    {
        // The file is read into memory so that Save can write back to the same path.
        using var buffer = new MemoryStream(File.ReadAllBytes(filePath));
        // Remembers the path so that Save can write back to it later.
        return new PdfSharpFieldAccessor(PdfReader.Open(buffer, PdfDocumentOpenMode.Modify), filePath, null);
    }

    public static IPdfFieldAccessor Open(Stream stream)
    {
        // Copies from the stream's current position to its end and rewinds the buffer so PDFsharp
        // parses from the start. The caller's stream is kept, not disposed, so Save can write back
        // into it.
        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        buffer.Position = 0;
        return new PdfSharpFieldAccessor(PdfReader.Open(buffer, PdfDocumentOpenMode.Modify), null, stream);
    }

    /// <summary>
    /// A document without a form yields null, which every caller treats as a missing field.
    /// </summary>
    private PdfAcroField? Find(string fieldName) =>
        _document.AcroForm?.Fields[fieldName];

    public bool HasField(string fieldName) => Find(fieldName) is not null;

    public string? GetTextField(string fieldName)
    {
        // A field that exists but is not a text field counts as absent.
        var text = Find(fieldName) is PdfTextField field ? field.Text : null;
        // Empty text comes back as null, so callers cannot tell an empty field from a missing one.
        return string.IsNullOrEmpty(text) ? null : text;
    }

    public void SetTextField(string fieldName, string? value)
    {
        if (Find(fieldName) is not PdfTextField field)
        {
            // Unlike the getters, the setters throw when the field is missing or has another type,
            // for example a check box that has this name.
            throw new ArgumentException($"Text field '{fieldName}' was not found.", nameof(fieldName));
        }

        // Null clears the field.
        field.Text = value ?? string.Empty;
        MarkNeedAppearances();
    }

    public bool GetCheckBox(string fieldName) =>
        Find(fieldName) is PdfCheckBoxField field && field.Checked;

    public void SetCheckBox(string fieldName, bool value)
    {
        if (Find(fieldName) is not PdfCheckBoxField field)
        {
            throw new ArgumentException($"Check box '{fieldName}' was not found.", nameof(fieldName));
        }

        field.Checked = value;
        MarkNeedAppearances();
    }

    private void MarkNeedAppearances()
    {
        // Only called after a field was found, which means the form exists and the null-forgiving
        // access cannot fail here.
        var elements = _document.AcroForm!.Elements;
        // NeedAppearances tells PDF viewers to redraw the fields from their values, so changed
        // text is shown even though no new appearance is written here.
        elements.SetBoolean(PdfAcroForm.Keys.NeedAppearances, true);
    }

    public void Save()
    {
        // A document opened from a path is always written back to that path, even if it was also
        // given a stream.
        if (_sourcePath is not null)
        {
            SaveAs(_sourcePath);
            return;
        }

        // A stream can only be rewritten if it is both writable and seekable, because its old
        // content must be cut off first.
        if (_sourceStream is { CanWrite: true, CanSeek: true })
        {
            // Truncating first means that a shorter new PDF leaves none of the old bytes behind
            // it.
            _sourceStream.SetLength(0);
            SaveAs(_sourceStream);
            return;
        }

        throw new InvalidOperationException("The document was opened from a source that cannot be written back.");
    }

    public void SaveAs(string filePath)
    {
        // The whole PDF is produced in memory first, so the target file is only written once
        // saving has succeeded.
        using var buffer = new MemoryStream();
        SaveAs(buffer);
        File.WriteAllBytes(filePath, buffer.ToArray());
    }

    /// <summary>
    /// closeStream: false leaves the caller's stream open after writing.
    /// </summary>
    public void SaveAs(Stream stream) => _document.Save(stream, closeStream: false);

    public void Dispose() => _document.Dispose();
}
