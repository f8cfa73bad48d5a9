/*
 * Renders an S21ExportCard into an S21Document and saves it either to a file path or to a stream.
 * Both Write overloads check their arguments, build the document through CreateAndPopulate, save
 * it, and dispose it. Null text fields are written as empty strings. The annual hours total is
 * computed from the month hours, not taken from the card.
 */
using System.Globalization;
using JwPdfManagement.Documents.S21;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

public static class S21DocumentWriter
{
    public static void Write(string destinationPath, S21ExportCard card)
    {
        ArgumentException.ThrowIfNullOrEmpty(destinationPath);
        ArgumentNullException.ThrowIfNull(card);
        using S21Document document = CreateAndPopulate(card);
        document.SaveAs(destinationPath);
    }

    public static void Write(Stream destination, S21ExportCard card)
    {
        ArgumentNullException.ThrowIfNull(destination);
        ArgumentNullException.ThrowIfNull(card);
        using S21Document document = CreateAndPopulate(card);
        document.SaveAs(destination);
    }

    /// <summary>
    /// Each export month is written into the row that its ordinal resolves to. Rows for months
    /// absent from the card keep whatever the new document holds by default.
    /// </summary>
    private static S21Document CreateAndPopulate(S21ExportCard card)
    {
        // Unknown falls back to V11_23, so Create always receives a concrete form version.
        var formVersion = card.FormVersion == S21FormVersion.Unknown
            ? S21FormVersion.V11_23
            : card.FormVersion;

        var document = S21Document.Create(formVersion);
        document.PublisherName = card.PersonName ?? "";
        document.ServiceYear = card.ServiceYearLabel ?? "";
        document.DateOfBirth = card.DateOfBirth ?? "";
        document.DateOfBaptism = card.DateOfBaptism ?? "";
        document.Gender = card.Gender;
        document.Hope = card.Hope;
        document.Appointments = card.Appointments;
        // The total is recomputed from every month's Hours, including nulls, so it always matches
        // the rows written below.
        document.TotalHours = AnnualHoursTotal.Of(card.Months.Select(m => m.Hours));
        document.TotalRemarks = card.TotalRemarks ?? "";

        foreach (S21ExportMonth m in card.Months)
        {
            S21MonthlyRecord row = document.GetMonth(ServiceMonthOrdinal.FromOrdinal(m.ServiceMonthOrdinal));
            // Any participation value other than Participated leaves the ministry box unticked.
            row.ParticipatedInMinistry = m.Participation == ServiceParticipation.Participated;
            row.BibleStudies = m.BibleStudies ?? "";
            row.AuxiliaryPioneer = m.AuxiliaryPioneer;
            row.Hours = m.Hours;
            row.Remarks = m.Remarks ?? "";
        }

        return document;
    }

    /// <summary>
    /// Examples: 2024 gives "2024", and null, 0 or -5 give "". Invariant culture keeps the output
    /// independent of the current culture.
    /// </summary>
    public static string FormatServiceYear(int? endingYear)
    {
        return endingYear is > 0 ? endingYear.Value.ToString(CultureInfo.InvariantCulture) : "";
    }
}
