namespace CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;

/// <summary>
/// Form field names and column labels for the outsider sheet.
/// </summary>
public static class OutsiderPdfColumns
{
    public const string FieldContactInfo = "kontakt";
    public const string FieldAdditionalInfo = "info";

    public const string FieldContactSucceeded = "skon";
    public const string FieldContactDate = "datakont";

    public const string FieldId = "id";
    public const string FieldDisplayName = "nazwa";

    public const string DocYearField = "rok";
    public const string DocPeriodField = "okres";

    /// <summary>Column labels.</summary>
    public const string LabelFullName = "Nazwisko i Imię";
    public const string LabelRemovalDate = "Data usunięcia";
    public const string LabelNotes = "Uwagi";
    public const string LabelResponsible = "Osoba odpowiedzialna";
    public const string LabelDeadline = "Termin Do";
    public const string LabelContactInfo = "Dane kontaktowe";
    public const string LabelAdditionalInfo = "Dodatkowe informacje";
    public const string LabelContactSucceeded = "Skont.";
    public const string LabelContactDate = "Data kontaktu";

    public const string Title = "Osoby poza organizacją";

    /// <summary>
    /// Inverse of TryParseRowField: RowField(3, "kontakt") gives "p3_kontakt".
    /// </summary>
    public static string RowField(int rowNumber, string suffix) => $"p{rowNumber}_{suffix}";

    /// <summary>
    /// Splits a "pN_suffix" field name into its row number and
    /// suffix; false for the scalar "id" and "nazwa" fields.
    /// </summary>
    public static bool TryParseRowField(string name, out int rowNumber, out string suffix)
    {
        // The out parameters are set first, so every false return leaves 0 and "".
        rowNumber = 0;
        suffix = "";
        if (string.IsNullOrEmpty(name) || name[0] != 'p')
        {
            return false;
        }

        int underscore = name.IndexOf('_');
        // Rejects names with no underscore (-1) and "p_..." names with no digits between "p" and
        // the underscore.
        if (underscore < 2)
        {
            return false;
        }

        // The row number is the text between index 1 and the underscore, so "p12_info" yields row
        // 12 and suffix "info".
        if (!int.TryParse(name.AsSpan(1, underscore - 1), out rowNumber))
        {
            return false;
        }

        // Only the first underscore splits the name, so a suffix may itself contain underscores.
        suffix = name.Substring(underscore + 1);
        return true;
    }

    /// <summary>
    /// Whether a checkbox widget value means "checked", tolerating a leading
    /// "/" from state names ("/Yes") alongside plain values.
    /// </summary>
    public static bool IsChecked(string? value)
        => !string.IsNullOrEmpty(value)
            && (value.Equals("/Yes", StringComparison.OrdinalIgnoreCase)
                || value.Equals("Yes", StringComparison.OrdinalIgnoreCase));
}
