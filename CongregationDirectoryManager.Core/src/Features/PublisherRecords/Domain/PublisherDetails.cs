using System.Collections.Immutable;
using System.Linq;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>One publisher's full record as it lives on a person page — personal details, the header
/// appointment/hope/remarks values, and the monthly records.</summary>
/// <param name="PioneerServiceStartMonth">When a pioneer session began, as a year-month key. Null when none is recorded.</param>
/// <param name="PioneerServiceEndMonth">When a pioneer session ended, as a year-month key. Null when none is recorded.</param>
/// <param name="ServiceStartMonth">Publisher's service start, as a year-month key.</param>
/// <param name="ServiceEndMonth">Inclusive end of service, as a year-month key.</param>
/// <param name="ServiceResumeMonth">Optional month in which service resumed, as a year-month key.</param>
/// <param name="RemovalMonth">Optional removal month, as a year-month key.</param>
public sealed record PublisherDetails(
        string PersonName,
        string ServiceYear,
        string DateOfBirth,
        string DateOfBaptism,
        Gender? Gender,
        HopeDesignation? Hope,
        AppointmentType Appointments,
        string TotalRemarks,
        ImmutableArray<MonthlyRecord> Months,
        int? PioneerServiceStartMonth = null,
        int? PioneerServiceEndMonth = null,
        int? ServiceStartMonth = null,
        int? ServiceEndMonth = null,
        int? ServiceResumeMonth = null,
        int? RemovalMonth = null)
{
    // Typed view over the four nullable boundary fields; bounds itself stays as stored.
    public ServiceBounds Bounds => new(ServiceStartMonth, ServiceEndMonth, ServiceResumeMonth, RemovalMonth);

    // Null when the record has no months at all.
    public int? TotalHours => Months.IsDefaultOrEmpty ? null : AnnualHoursTotal.Of(Months.Select(m => m.Hours));

    /// <summary>The pioneer span explicitly recorded on this publisher, before any
    /// clipping to the service <see cref="Bounds"/> — the raw recorded value.</summary>
    public PioneerServicePeriod StoredPioneerPeriod =>
        new(PioneerServiceStartMonth, PioneerServiceEndMonth);

    /// <summary>The pioneer span that genuinely counts for this publisher: the stored period,
    /// clipped to <see cref="Bounds"/>.</summary>
    public PioneerServicePeriod EffectivePioneerPeriod => StoredPioneerPeriod.ClippedTo(Bounds);
}
