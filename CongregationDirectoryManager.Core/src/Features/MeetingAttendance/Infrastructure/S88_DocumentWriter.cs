using System.Globalization;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Shared;
using JwPdfDocument = JwPdfManagement.Documents.JwPdfDocument;
using JwPdfManagement.Documents.S21;
using JwPdfManagement.Documents.S88;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure;

/// <summary>
/// Writes meeting-attendance export data into a fresh S-88 tally form (midweek and weekend).
/// </summary>
public static class S88DocumentWriter
{
    static S88DocumentWriter()
    {
        // This runs once, before the first form is created, so PdfSharp can resolve fonts when
        // rendering. If it throws, every later use of this class fails with
        // TypeInitializationException.
        PdfFontResolverInstaller.EnsureInstalled();
    }

    /// <summary>Populates a new form for <paramref name="model"/> and persists it at <paramref name="destinationPath"/>.</summary>
    public static void Write(string destinationPath, S88ExportModel model)
    {
        ArgumentException.ThrowIfNullOrEmpty(destinationPath);
        ArgumentNullException.ThrowIfNull(model);

        using S88Document document = CreateAndPopulate(model);
        document.SaveAs(destinationPath);
    }

    /// <summary>Populates a new form and writes it to a forward-only <paramref name="destination"/> stream.</summary>
    public static void Write(Stream destination, S88ExportModel model)
    {
        ArgumentNullException.ThrowIfNull(destination);
        ArgumentNullException.ThrowIfNull(model);

        using S88Document document = CreateAndPopulate(model);
        document.SaveAs(destination);
    }

    /// <summary>
    /// The caller owns the returned document and must dispose it after saving.
    /// </summary>
    private static S88Document CreateAndPopulate(S88ExportModel model)
    {
        S88Document document = S88Document.Create(S88FormVersion.Current);

        // Column 1 is the previous year; blank it entirely when there is no prior-year data.
        if (model.PreviousYear is { } previousYear)
        {
            PopulateColumn(document, column: 1, previousYear);
        }

        PopulateColumn(document, column: 2, model.CurrentYear);
        return document;
    }

    private static void PopulateColumn(S88Document doc, int column, S88ExportColumn data)
    {
        // The same column index selects the year in both the midweek and weekend sections, so both
        // sections always show the same year.
        S88YearColumn midweek = doc.Midweek[column];
        S88YearColumn weekend = doc.Weekend[column];

        midweek.ServiceYear = data.ServiceYearLabel;
        weekend.ServiceYear = data.ServiceYearLabel;

        // Year-average totals are left blank (null) when the year has no data at all.
        midweek.AverageTotal = data.MidweekAverageTotal;
        weekend.AverageTotal = data.WeekendAverageTotal;

        foreach (S88ExportMonth month in data.Months)
        {
            // Months are addressed by ordinal, not by list position, so the order of Months does
            // not matter. Any month missing from the list is never touched and stays blank.
            ServiceMonth serviceMonth = ServiceMonthOrdinal.FromOrdinal(month.ServiceMonthOrdinal);
            ApplyFigures(midweek[serviceMonth], month.Midweek);
            ApplyFigures(weekend[serviceMonth], month.Weekend);
        }
    }

    /// <summary>Writes one month's figures, leaving the box blank when the month has no record.</summary>
    private static void ApplyFigures(S88MonthlyRecord record, S88ExportMeetingFigures figures)
    {
        // Only the all-null case is skipped. Figures with just some values null are still assigned
        // field by field.
        if (figures.IsBlank)
        {
            return;
        }

        record.NumberOfMeetings = figures.NumberOfMeetings;
        record.TotalAttendance = figures.TotalAttendance;
        record.AverageEachWeek = figures.AverageEachWeek;
    }

    /// <summary>Formats the service year header (e.g. "2026" — the S-88 header shows only the ending year).</summary>
    public static string FormatServiceYear(int endingYear)
    {
        // Invariant culture keeps the digits fixed whatever the thread culture is, e.g. 2026 gives
        // "2026".
        return endingYear.ToString(CultureInfo.InvariantCulture);
    }
}

/// <summary>What one S-88 export produced and which year was resolved as the prior year.</summary>
public sealed record S88ExportResult(string FilePath, int CurrentYear, int? PreviousYear);

/// <summary>Input data for a single S-88 export.</summary>
public sealed record S88ExportModel(
    S88ExportColumn? PreviousYear,
    S88ExportColumn CurrentYear);

/// <summary>One year column of an S-88 tally form.</summary>
public sealed record S88ExportColumn(
    string ServiceYearLabel,
    int? MidweekAverageTotal,
    int? WeekendAverageTotal,
    IReadOnlyList<S88ExportMonth> Months);

/// <summary>The two meeting types reported for one service month.</summary>
public sealed record S88ExportMonth(
    int ServiceMonthOrdinal,
    S88ExportMeetingFigures Midweek,
    S88ExportMeetingFigures Weekend);

/// <summary>Figures for one meeting type in one service month.</summary>
public sealed record S88ExportMeetingFigures(
    int? NumberOfMeetings,
    int? TotalAttendance,
    int? AverageEachWeek)
{
    /// <summary>All-blank figures (the month had no recorded data for this meeting type).</summary>
    public static S88ExportMeetingFigures Blank { get; } = new(
        NumberOfMeetings: null,
        TotalAttendance: null,
        AverageEachWeek: null);

    /// <summary>True when nothing was recorded for the month.</summary>
    public bool IsBlank => NumberOfMeetings is null && TotalAttendance is null && AverageEachWeek is null;
}
