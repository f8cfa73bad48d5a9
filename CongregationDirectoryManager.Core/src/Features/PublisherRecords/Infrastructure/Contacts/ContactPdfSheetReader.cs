using System.IO;
using CongregationDirectoryManager.Core.Localization;
using PdfSharp.Pdf.IO;
using PdfsPdfDocument = PdfSharp.Pdf.PdfDocument;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// Reads the editable AcroForm of a CDM contact-update PDF back into raw
/// rows. Widgets are regrouped by the row number in their field names and
/// returned in row order.
/// </summary>
public sealed class ContactPdfSheetReader
{
    static ContactPdfSheetReader()
    {
        // Ensures the font resolver is installed before a PDFsharp
        // document is opened here.
        PdfFontResolverInstaller.EnsureInstalled();
    }

    /// <summary>Reads all rows. Throws <see cref="ContactSheetFormatException"/>
    /// when the file is not a CDM contact form (e.g. a plain flattened PDF),
    /// or <see cref="ContactSheetPasswordRequiredException"/> when it is
    /// password-protected (prompting, or retrying with the given password).</summary>
    public IReadOnlyList<RawContactRow> Read(string filePath, string? password = null)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);

        using PdfsPdfDocument document = Open(filePath, password);

        // Collect every widget value by field name (de-duplicated across the
        // one or two widgets per page), then regroup per row.
        Dictionary<string, string> values = new(StringComparer.Ordinal);
        foreach (PdfSharp.Pdf.PdfPage page in document.Pages)
        {
            // Pages without an /Annots array carry no form widgets and are skipped.
            PdfSharp.Pdf.PdfArray? annots = page.Elements.GetArray("/Annots");
            if (annots is null)
            {
                continue;
            }

            foreach (PdfSharp.Pdf.PdfItem item in annots.Elements)
            {
                // Annotation entries may be indirect references or inline dictionaries, so both
                // shapes are resolved.
                PdfSharp.Pdf.PdfDictionary? widget =
                    (item as PdfSharp.Pdf.Advanced.PdfReference)?.Value as PdfSharp.Pdf.PdfDictionary
                    ?? item as PdfSharp.Pdf.PdfDictionary;

                // The field dictionary itself doubles as its widget when the
                // widget is merged into it (our fields are whole-field widgets).
                if (widget is null
                    || widget.Elements.GetName("/Subtype") != "/Widget"
                    || !widget.Elements.ContainsKey("/T"))
                {
                    continue;
                }

                // A later widget with the same field name overwrites an earlier one; repeated
                // widgets are expected to carry the same value.
                string field = widget.Elements.GetString("/T");
                if (field.Length == 0)
                {
                    continue;
                }

                // A field that was never filled has no /V and counts as an empty string, so it
                // still counts toward a non-empty form.
                values[field] = widget.Elements.ContainsKey("/V")
                    ? widget.Elements.GetString("/V")
                    : "";
            }
        }

        // The marker check runs before any row is built, so a foreign form never yields partial
        // rows.
        GuardIsContactForm(filePath, values);

        // Sorted by row number, so rows come back in numeric order regardless of the order the
        // widgets appear in.
        SortedDictionary<int, Dictionary<string, string>> rows = new();
        foreach ((string field, string value) in values)
        {
            if (ContactPdfFormFields.TryParseRowField(field, out int rowNumber, out string suffix))
            {
                if (!rows.TryGetValue(rowNumber, out Dictionary<string, string>? cols))
                {
                    rows[rowNumber] = cols = new Dictionary<string, string>(StringComparer.Ordinal);
                }

                cols[suffix] = value;
            }
        }

        List<RawContactRow> result = new();
        foreach ((int rowNumber, Dictionary<string, string> cols) in rows)
        {
            string name = Field(cols, ContactPdfFormFields.FieldDisplayName);
            string address = Field(cols, ContactPdfFormFields.FieldAddress);
            string phone = Field(cols, ContactPdfFormFields.FieldPhone);
            string emergency = JoinEmergency(
                Field(cols, ContactPdfFormFields.FieldEmergencyName),
                Field(cols, ContactPdfFormFields.FieldEmergencyPhone));

            // Rows with nothing filled in are dropped; the id and section alone do not keep a row.
            if (name.Length == 0 && address.Length == 0 && phone.Length == 0 && emergency.Length == 0)
            {
                continue;
            }

            result.Add(new RawContactRow(rowNumber, name, address, phone, emergency,
                Field(cols, ContactPdfFormFields.FieldId), Field(cols, ContactPdfFormFields.FieldSection)));
        }

        return result;
    }

    private static string JoinEmergency(string name, string phone)
    {
        if (name.Length == 0)
        {
            return phone;
        }

        // For example "Anna" and "123" give "Anna 123"; either part alone is returned unchanged.
        return phone.Length == 0 ? name : $"{name} {phone}";
    }

    /// <summary>Distinguishes a real CDM contact form from any other
    /// AcroForm: a file without any form values is rejected as read-only,
    /// one without the document-level marker as a foreign form.</summary>
    private static void GuardIsContactForm(string filePath, Dictionary<string, string> values)
    {
        string fileName = Path.GetFileName(filePath);
        // No widget values at all is taken as a flattened or read-only PDF.
        if (values.Count == 0)
        {
            throw new ContactSheetFormatException(
                string.Format(Strings.ContactPdfReadOnlyErrorFormat, fileName));
        }

        if (!values.TryGetValue(ContactPdfFormFields.DocMarkerField, out string? marker)
            || marker.Trim() != ContactPdfFormFields.DocMarkerValue)
        {
            throw new ContactSheetFormatException(
                string.Format(Strings.ContactPdfForeignFormErrorFormat, fileName));
        }
    }

    private static PdfsPdfDocument Open(string filePath, string? password)
    {
        // The file is first opened without a password; the user's sheet
        // password is used only when the file really is encrypted.
        try
        {
            // Import mode is enough for reading field values.
            return PdfSharp.Pdf.IO.PdfReader.Open(filePath, PdfDocumentOpenMode.Import);
        }
        catch (PdfReaderException ex) when (IsPasswordError(ex))
        {
            // Without a password the caller is told to prompt; with one, control falls through to
            // the second attempt.
            if (string.IsNullOrEmpty(password))
            {
                throw new ContactSheetPasswordRequiredException(filePath, wrongPassword: false);
            }
        }

        try
        {
            return PdfSharp.Pdf.IO.PdfReader.Open(filePath, password!, PdfDocumentOpenMode.Import);
        }
        catch (PdfReaderException ex) when (IsPasswordError(ex))
        {
            // A password that still fails is reported as a retry, so the caller can say the
            // password was wrong.
            throw new ContactSheetPasswordRequiredException(filePath, wrongPassword: true);
        }
    }

    /// <summary>True for a failure to open an encrypted document, recognised
    /// by the exception message.</summary>
    private static bool IsPasswordError(Exception ex)
    {
        // Detection depends on the wording of PDFsharp's message; a reworded message would surface
        // as a plain read error.
        return ex.Message.Contains("password", StringComparison.OrdinalIgnoreCase)
            || ex.Message.Contains("encrypt", StringComparison.OrdinalIgnoreCase);
    }

    private static string Field(Dictionary<string, string> fields, string suffix)
    {
        return fields.TryGetValue(suffix, out string? value) ? value.Trim() : "";
    }
}
