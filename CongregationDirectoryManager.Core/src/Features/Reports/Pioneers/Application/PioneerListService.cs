/*
 * Works out which publishers served as pioneers in a chosen service month, which months can be
 * chosen, and which publishers could be offered as auxiliary pioneers that month. All three public
 * methods skip inactive publishers, publishers flagged by HasSyntheticActiveCard and publishers
 * whose service year does not parse. Build and GetAuxiliaryPioneerCandidates also need the
 * publisher's service year to match the month and the month to fall inside the publisher's bounds.
 * They then call TryClassify: Build keeps publishers it accepts, and the candidate list keeps
 * those it rejects. Both lists are sorted by group label, then display name, using
 * NameCollation.Comparer.
 */
using CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Reports.Pioneers.Domain;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.Reports.Pioneers.Application;

/// <summary>
/// Builds the pioneer list off the publisher records the
/// <c>PublisherStore</c> already holds — no workbook rescan.
/// </summary>
public sealed class PioneerListService : IPioneerListService
{
    /// <inheritdoc />
    public IReadOnlyList<ServiceMonthSelection> GetAvailableMonths(IReadOnlyList<Publisher> publishers)
    {
        ArgumentNullException.ThrowIfNull(publishers);

        // Months only, across every service year on file. Publishers with no
        // usable service year are skipped the same way Build skips them, so
        // a month that would come back empty is never offered.
        var months = new SortedSet<ServiceMonthSelection>(ServiceMonthSelectionDescending.Instance);
        foreach (Publisher publisher in publishers)
        {
            if (publisher.IsExcludedFromStatistics
                || publisher.IsInactive
                || HasSyntheticActiveCard(publisher)
                || !ServiceYearParsing.TryParseServiceYear(publisher.Details.ServiceYear, out int serviceYear))
            {
                continue;
            }

            foreach (MonthlyRecord record in publisher.Details.Months)
            {
                months.Add(new ServiceMonthSelection(serviceYear, record.ServiceMonthKey));
            }
        }

        // Comes back newest first. For example, every month of year 2024 comes before any month of
        // 2023.
        return [.. months];
    }

    /// <inheritdoc />
    public IReadOnlyList<PioneerListItem> Build(
        IReadOnlyList<Publisher> publishers,
        ServiceMonthSelection month,
        out IReadOnlyList<string> anomalies)
    {
        ArgumentNullException.ThrowIfNull(publishers);
        var anomalyList = new List<string>();
        var items = new List<PioneerListItem>();

        foreach (Publisher publisher in publishers)
        {
            if (publisher.IsExcludedFromStatistics
                || publisher.IsInactive
                || HasSyntheticActiveCard(publisher))
            {
                continue;
            }

            // Only this skip is reported back to the caller. Excluded, inactive, synthetic-card,
            // other-year and out-of-bounds publishers are dropped silently.
            if (!ServiceYearParsing.TryParseServiceYear(publisher.Details.ServiceYear, out int serviceYear))
            {
                anomalyList.Add($"Brak lub nieprawidłowy rok służbowy ({publisher.DisplayName}) — pominięto.");
                continue;
            }

            if (serviceYear != month.ServiceYear || IsOutsideService(publisher, month))
            {
                continue;
            }

            MonthlyRecord? record = FindMonth(publisher, month.Month);
            // A null record (no entry for that month) can never be classified, so such a publisher
            // is left off the list.
            if (TryClassify(publisher, record, out PioneerCategory category))
            {
                items.Add(new PioneerListItem(
                    publisher.DisplayName,
                    publisher.GroupDisplayName,
                    category,
                    publisher.Key));
            }
        }

        List<PioneerListItem> sorted = items
            .OrderBy(item => item.GroupLabel, NameCollation.Comparer)
            .ThenBy(item => item.DisplayName, NameCollation.Comparer)
            .ToList();
        anomalies = anomalyList;
        return sorted;
    }

    /// <inheritdoc />
    public IReadOnlyList<PioneerCandidateItem> GetAuxiliaryPioneerCandidates(
        IReadOnlyList<Publisher> publishers,
        ServiceMonthSelection month)
    {
        ArgumentNullException.ThrowIfNull(publishers);
        var items = new List<PioneerCandidateItem>();
        foreach (Publisher publisher in publishers)
        {
            // Deleted publishers are skipped here instead of those excluded from statistics. An
            // unparsable year is skipped without any anomaly. Anyone TryClassify accepts is
            // already a pioneer that month, so they are not a candidate.
            if (publisher.IsDeleted
                || publisher.IsInactive
                || HasSyntheticActiveCard(publisher)
                || !ServiceYearParsing.TryParseServiceYear(publisher.Details.ServiceYear, out int serviceYear)
                || serviceYear != month.ServiceYear
                || IsOutsideService(publisher, month)
                || TryClassify(publisher, FindMonth(publisher, month.Month), out _))
            {
                continue;
            }

            items.Add(new PioneerCandidateItem(publisher.DisplayName, publisher.GroupDisplayName, publisher.Key));
        }
        return items.OrderBy(i => i.GroupLabel, NameCollation.Comparer).ThenBy(i => i.DisplayName, NameCollation.Comparer).ToList();
    }

    private static bool IsOutsideService(Publisher publisher, ServiceMonthSelection month)
        => ServiceMonthGating.IsOutsideService(publisher.Details.Bounds, ServiceMonthOrdinal.ToOrdinal(month.Month));

    /// <summary>
    /// Order of precedence: inside the effective period, Special wins over FieldMissionary, which
    /// wins over Regular. Outside it, or with none of those flags, the month's AuxiliaryPioneer
    /// flag gives Auxiliary. For example, RegularPioneer with the month outside the period but
    /// AuxiliaryPioneer set gives Auxiliary; the same flags with no record give false.
    /// </summary>
    private static bool TryClassify(Publisher publisher, MonthlyRecord? record, out PioneerCategory category)
    {
        // Appointments plus the monthly AuxiliaryPioneer flag, using the
        // publisher's own effective period (override, else report-year act).
        AppointmentType appointments = publisher.Details.Appointments;
        PioneerServicePeriod effective = publisher.Details.EffectivePioneerPeriod;
        bool inPeriod = record is not null
            && effective.IsPioneerMonth(ServiceMonthOrdinal.ToOrdinal(record.ServiceMonthKey));
        if (inPeriod)
        {
            if (appointments.HasFlag(AppointmentType.SpecialPioneer))
            {
                category = PioneerCategory.Special;
                return true;
            }
            if (appointments.HasFlag(AppointmentType.FieldMissionary))
            {
                category = PioneerCategory.FieldMissionary;
                return true;
            }
            if (appointments.HasFlag(AppointmentType.RegularPioneer))
            {
                category = PioneerCategory.Regular;
                return true;
            }
        }

        // A manually-marked auxiliary pioneer for that month (no appointment
        // date constraint — the user marked it explicitly).
        if (record?.AuxiliaryPioneer == true)
        {
            category = PioneerCategory.Auxiliary;
            return true;
        }

        // The out value has to be assigned. Callers ignore it when the method returns false.
        category = PioneerCategory.Regular;
        return false;
    }

    /// <summary>
    /// Does a linear scan and returns the first record whose key matches, or null if there is none.
    /// </summary>
    private static MonthlyRecord? FindMonth(Publisher publisher, ServiceMonth month)
    {
        foreach (MonthlyRecord record in publisher.Details.Months)
        {
            if (record.ServiceMonthKey == month)
            {
                return record;
            }
        }

        return null;
    }

    private static bool HasSyntheticActiveCard(Publisher publisher)
        => publisher.ActiveServiceYear != 0 && !publisher.HasActiveYearCard;

    /// <summary>Descending service year, then month (enum = calendar order).</summary>
    private sealed class ServiceMonthSelectionDescending : IComparer<ServiceMonthSelection>
    {
        public static ServiceMonthSelectionDescending Instance { get; } = new();

        public int Compare(ServiceMonthSelection x, ServiceMonthSelection y)
        {
            // Comparing y to x instead of x to y makes the order descending, first by year and
            // then by the month's enum value.
            int byYear = y.ServiceYear.CompareTo(x.ServiceYear);
            return byYear == 0 ? y.Month.CompareTo(x.Month) : byYear;
        }
    }
}
