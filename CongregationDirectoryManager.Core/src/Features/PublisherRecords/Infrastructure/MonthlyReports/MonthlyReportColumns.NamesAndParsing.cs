/*
 * Holds the fixed Polish header texts, PDF form field names and yes/no words that the
 * monthly-report writer and readers share, and parses values read back from those files. Per-row
 * PDF fields are named by joining a row number and a field suffix, and TryParseRowField splits
 * such a name back apart. Month names come from the service-month list. Month matching and yes/no
 * matching both fold diacritics and trim the input before comparing.
 */
namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

using CongregationDirectoryManager.Core.Shared;

/// <summary>
/// Header texts, PDF field names and value parsing for the monthly-report files.
/// One month per file per group, lookup column hidden in col 7.
/// </summary>
public static class MonthlyReportColumns
{
    public const string Name = "Nazwisko i Imię";
    public const string Participated = "Uczestniczył";
    public const string BibleStudies = "Studia biblijne";
    public const string AuxiliaryPioneer = "P.P.";
    public const string Hours = "Godziny";
    public const string Remarks = "Uwagi";
    public const string Key = "Identyfikator";

    public const string Illness = "Choroba";
    public const string Vacation = "Urlop";

    public const string OtherActivity = "Inna służba";
    public const string OtherActivityDescription = "Opis";

    public const string LegacyIllness = "Choroba";
    public const string LegacyVacation = "Urlop";
    public const string LegacyOtherActivity = "Inna służba";

    public const string YearLabel = "Rok służbowy";
    public const string MonthLabel = "Miesiąc";

    public const string PdfYearField = "rok";
    public const string PdfMonthField = "miesiac";
    public const string FieldId = "id";
    public const string FieldDisplayName = "nazwa";
    public const string FieldParticipated = "uczest";
    public const string FieldBibleStudies = "studia";
    public const string FieldAuxiliaryPioneer = "pp";
    public const string FieldHours = "godz";
    public const string FieldRemarks = "uwaga";

    public const string LegacyFieldIllness = "chor";
    public const string LegacyFieldVacation = "url";
    public const string LegacyFieldOtherActivity = "inna";

    public const string Yes = "Tak";
    public const string No = "Nie";

    /// <summary>
    /// Example: RowField(3, FieldHours) gives "p3_godz", and TryParseRowField turns it back into 3
    /// and "godz".
    /// </summary>
    public static string RowField(int rowNumber, string suffix)
        => $"p{rowNumber}_{suffix}";

    /// <summary>Parses a "p{n}_{suffix}" name as built by <see cref="RowField"/>.</summary>
    public static bool TryParseRowField(string name, out int rowNumber, out string suffix)
    {
        // The outputs are reset first, so every false return leaves a row number of 0 and an empty
        // suffix.
        rowNumber = 0;
        suffix = string.Empty;
        if (string.IsNullOrEmpty(name) || name[0] != 'p')
        {
            return false;
        }

        // The first underscore splits the name, so "p12_godz" yields 12 and "godz", and "p3_a_b"
        // keeps "a_b" as its suffix. An index below 2 rejects a name with no underscore (-1) or
        // with nothing between p and the underscore ("p_x").
        var underscore = name.IndexOf('_');
        if (underscore < 2)
        {
            return false;
        }

        // Default integer parsing also accepts a leading sign, so "p-1_x" gives -1, while
        // non-numeric text such as "pa_x" fails.
        if (!int.TryParse(name.AsSpan(1, underscore - 1), out rowNumber))
        {
            return false;
        }

        suffix = name[(underscore + 1)..];
        return true;
    }

    /// <summary>Month ordinal (index into <see cref="MonthNames"/>) for a diacritic-insensitive month-name match.</summary>
    public static int? ParseMonthOrdinal(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        // Only the input is trimmed. Each month name is folded and compared by exact ordinal
        // match, and the 0-based index returned is the same ordinal the writer uses for the month
        // cell.
        var folded = DiacriticFolding.Fold(text).Trim();
        for (var ord = 0; ord < MonthNames.Count; ord++)
        {
            if (DiacriticFolding.Fold(MonthNames[ord]).Equals(folded, StringComparison.Ordinal))
            {
                return ord;
            }
        }

        return null;
    }

    public static bool IsAffirmative(string? value)
    {
        // Blank input counts as neither affirmative nor negative, so callers can tell an empty
        // answer from an explicit one.
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        // Accepts the spreadsheet word, common English and numeric forms, x or v ticks, and PDF
        // checkbox states such as /yes, all matched after folding and trimming.
        return DiacriticFolding.Fold(value).Trim() switch
        {
            "tak" or "yes" or "true" or "/yes" or "prawda" or "1" or "v" or "x" => true,
            _ => false,
        };
    }

    public static bool IsNegative(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        // This set mirrors IsAffirmative, including the PDF off state. Text found in neither set
        // makes both methods return false.
        return DiacriticFolding.Fold(value).Trim() is "nie" or "0" or "false" or "no" or "falsz" or "/off";
    }

    /// <summary>
    /// Built once in service-month order, so the indexes here are the month ordinals used by the
    /// writer and by ParseMonthOrdinal.
    /// </summary>
    public static IReadOnlyList<string> MonthNames { get; } =
        ServiceMonthNames.All.Select(m => ServiceMonthNames.Map[m]).ToArray();
}
