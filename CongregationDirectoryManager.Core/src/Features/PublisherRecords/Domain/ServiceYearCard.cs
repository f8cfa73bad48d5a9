using System.Collections.Immutable;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>One column of the PRTGRec activity diagram.</summary>
public sealed record ServiceYearCard(
    int ServiceYear,
    string ServiceYearRaw,
    HopeDesignation? Hope,
    AppointmentType Appointments,
    string TotalRemarks,
    ImmutableArray<MonthlyRecord> Months,
    int? CorrectedFromYear = null,
    int? PioneerServiceStartMonth = null,
    int? PioneerServiceEndMonth = null,
    int? ServiceStartMonth = null,
    int? ServiceEndMonth = null,
    int? ServiceResumeMonth = null,
    int? RemovalMonth = null)
{
    /// <summary>1-based month numbers for which the service year actually runs.</summary>
    public ServiceBounds Bounds => new(
        ServiceStartMonth, ServiceEndMonth, ServiceResumeMonth, RemovalMonth);

    /// <summary>
    /// Sum of hours explicitly entered for this service year.
    /// S‑88 computes the annual „total hours" column from the monthly entries — not from a separate data value.
    /// We store the monthly entries (auxiliary pioneering can be spread across months) and let the consumer
    /// aggregate when needed.
    /// </summary>
    public int? TotalHours => Months.IsDefaultOrEmpty
        ? null
        : AnnualHoursTotal.Of(Months.Select(m => m.Hours));
}
