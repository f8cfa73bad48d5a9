using System.Globalization;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>Shared naming rules of the row AcroForm fields.
/// Writer and reader both use them, so the layout can never drift apart.</summary>
public static class ContactPdfFormFields
{
    /// <summary>The row-field suffixes (double as field names).</summary>
    public const string FieldAddress = "address";
    public const string FieldPhone = "phone";
    public const string FieldEmergencyName = "emergencyName";
    public const string FieldEmergencyPhone = "emergencyPhone";

    /// <summary>Fields that round-trip without a printed column: the stable
    /// publisher key and the publisher's service group snapshot.</summary>
    public const string FieldId = "id";
    public const string FieldDisplayName = "name";
    public const string FieldSection = "section";

    /// <summary>Document-level marker distinguishing CDM's own forms from
    /// any other AcroForm sharing the directory.</summary>
    public const string DocMarkerField = "cdmContactForm";
    public const string DocMarkerValue = "1";

    /// <summary>Builds the widget field name for a row and its column.</summary>
    public static string RowField(int rowNumber, string suffix) =>
        "c" + rowNumber.ToString(CultureInfo.InvariantCulture) + "_" + suffix;

    /// <summary>Splits a widget field name back into (row number, column suffix).
    /// False for names that are not part of the contact layout.</summary>
    public static bool TryParseRowField(string name, out int rowNumber, out string suffix)
    {
        rowNumber = 0;
        suffix = "";
        // Anything not starting with 'c' cannot be a row field, so the marker and other names are
        // rejected here without further parsing.
        if (string.IsNullOrEmpty(name) || name[0] != 'c')
        {
            return false;
        }

        int underscore = name.IndexOf('_');
        // At least one digit must sit between the 'c' and the first underscore; "c_x" and names
        // without '_' are rejected.
        if (underscore < 2)
        {
            return false;
        }

        // The digits run up to the first underscore only, so "c12_emergencyName" gives row 12 with
        // suffix "emergencyName" even though the suffix may hold more underscores.
        if (!int.TryParse(name.AsSpan(1, underscore - 1), out rowNumber))
        {
            return false;
        }

        // The suffix is not checked against the known column names; an unknown suffix is grouped
        // and then never read.
        suffix = name[(underscore + 1)..];
        return true;
    }
}
