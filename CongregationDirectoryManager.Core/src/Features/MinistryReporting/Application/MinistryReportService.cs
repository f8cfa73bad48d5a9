/*
 * Turns the loaded publishers into the month's ministry report and lists the months a report can
 * be built for. Build keeps publishers that pass IsCounted, match the month's service year and lie
 * inside their service bounds, puts each in a category and gathers rows per group number;
 * BuildGroup and Figures count each group's rows, and the grand total sums the group cards. A
 * publisher whose service year cannot be parsed is skipped and noted as anomaly text instead of
 * failing the build.
 */
using System.Collections.Immutable;
using CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.MinistryReporting.Application;

/// <summary>
/// Builds the month's ministry report from the loaded publishers: each counted publisher falls in
/// one category (regular pioneer in a pioneer month, auxiliary pioneer marked for the month, else
/// publisher) and one group card; the grand total sums the cards.
/// </summary>
public sealed class MinistryReportService : IMinistryReportService
{
    /// <summary>
    /// Any one of these flags puts a publisher among regular pioneers, but only in months inside
    /// the effective pioneer period.
    /// </summary>
    private const AppointmentType FullTime =
        AppointmentType.RegularPioneer | AppointmentType.SpecialPioneer | AppointmentType.FieldMissionary;

    /// <inheritdoc />
    public IReadOnlyList<ServiceMonthSelection> GetAvailableMonths(IReadOnlyList<Publisher> publishers)
    {
        ArgumentNullException.ThrowIfNull(publishers);
        // The year is parsed in the filter and again below, where the filter ensures it succeeds;
        // the result runs newest first, by year then by month ordinal, both descending.
        return publishers
            .Where(p => IsCounted(p) && ServiceYearParsing.TryParseServiceYear(p.Details.ServiceYear, out _))
            .SelectMany(p =>
            {
                ServiceYearParsing.TryParseServiceYear(p.Details.ServiceYear, out int year);
                return p.Details.Months.Select(m => new ServiceMonthSelection(year, m.ServiceMonthKey));
            })
            .Distinct()
            .OrderByDescending(m => m.ServiceYear)
            .ThenByDescending(m => ServiceMonthOrdinal.ToOrdinal(m.Month))
            .ToList();
    }

    /// <inheritdoc />
    public MinistryReport Build(
        IReadOnlyList<Publisher> publishers,
        ServiceMonthSelection month,
        out IReadOnlyList<string> anomalies)
    {
        ArgumentNullException.ThrowIfNull(publishers);
        var anomalyList = new List<string>();
        var groups = new SortedDictionary<int, (string Name, List<(MinistryCategory Category, MonthlyRecord? Record)> Rows)>();
        int ordinal = ServiceMonthOrdinal.ToOrdinal(month.Month);

        foreach (Publisher publisher in publishers)
        {
            if (!IsCounted(publisher))
            {
                continue;
            }

            if (!ServiceYearParsing.TryParseServiceYear(publisher.Details.ServiceYear, out int serviceYear))
            {
                anomalyList.Add($"Brak lub nieprawidłowy rok służbowy ({publisher.DisplayName}) — pominięto.");
                continue;
            }

            // Publishers of another service year or outside their service bounds for this month
            // are left out without an anomaly and are not counted as missing.
            if (serviceYear != month.ServiceYear
                || ServiceMonthGating.IsOutsideService(publisher.Details.Bounds, ordinal))
            {
                continue;
            }

            // With no record for the month the publisher still gets a row; BuildGroup counts a
            // null record in its last figure.
            MonthlyRecord? record = publisher.Details.Months.FirstOrDefault(m => m.ServiceMonthKey == month.Month);
            // Full-time status wins: a regular pioneer in a pioneer month stays in RegularPioneers
            // even with the auxiliary flag; outside pioneer months the record's flag decides
            // between auxiliary pioneer and publisher.
            MinistryCategory category =
                (publisher.Details.Appointments & FullTime) != 0
                    && publisher.Details.EffectivePioneerPeriod.IsPioneerMonth(ordinal)
                    ? MinistryCategory.RegularPioneers
                    : record?.AuxiliaryPioneer == true ? MinistryCategory.AuxiliaryPioneers : MinistryCategory.Publishers;

            // Publishers without a group come last.
            int number = publisher.ActiveGroupNumber ?? int.MaxValue;
            // The SortedDictionary keeps cards in ascending group number, and each group keeps the
            // name of its first publisher seen.
            if (!groups.TryGetValue(number, out var group))
            {
                groups[number] = group = (publisher.GroupDisplayName, []);
            }

            group.Rows.Add((category, record));
        }

        var cards = groups.Values.Select(g => BuildGroup(g.Name, g.Rows)).ToImmutableArray();
        CategoryFigures zero = new(0, 0, null);
        // Sum of the group row counts; the last grand-total figure is this minus the
        // PublishersReceived sum, e.g. 40 and 3 give 37.
        int total = cards.Sum(c => c.TotalPublishers);
        int noReport = cards.Sum(c => c.PublishersReceived);
        var summary = new MinistryGrandTotal(
            cards.Aggregate(zero, (sum, c) => sum + c.Publishers),
            cards.Aggregate(zero, (sum, c) => sum + c.AuxiliaryPioneers),
            cards.Aggregate(zero, (sum, c) => sum + c.RegularPioneers),
            total,
            noReport,
            cards.Sum(c => c.MissingReportsCount),
            total - noReport);

        anomalies = anomalyList;
        return new MinistryReport(month, summary, cards);
    }

    /// <summary>
    /// For 10 rows with 2 NotSubmitted, 1 without a record and 1 with None, the last three
    /// arguments are 10, 2 and 2.
    /// </summary>
    private static GroupReport BuildGroup(string name, List<(MinistryCategory Category, MonthlyRecord? Record)> rows) => new(
        name,
        Figures(rows, MinistryCategory.Publishers, withHours: false),
        Figures(rows, MinistryCategory.AuxiliaryPioneers, withHours: true),
        Figures(rows, MinistryCategory.RegularPioneers, withHours: true),
        rows.Count,
        rows.Count(r => r.Record?.Participation == ServiceParticipation.NotSubmitted),
        rows.Count(r => r.Record is null || r.Record.Participation == ServiceParticipation.None));

    /// <summary>Only submitted reports count; Bible studies are the record's number, blank as 0.</summary>
    private static CategoryFigures Figures(
        List<(MinistryCategory Category, MonthlyRecord? Record)> rows, MinistryCategory category, bool withHours)
    {
        // Only Participated reports count, so NotSubmitted, None and missing records add nothing
        // to any category.
        var reported = rows
            .Where(r => r.Category == category && r.Record?.Participation == ServiceParticipation.Participated)
            .Select(r => r.Record!)
            .ToList();
        // Bible studies are stored as text, so "3", "" and "x" add up to 3; hours are summed only
        // for pioneers with a missing value as 0, while publishers get null hours.
        return new CategoryFigures(
            reported.Count,
            reported.Sum(r => int.TryParse(r.BibleStudies, out int studies) ? studies : 0),
            withHours ? reported.Sum(r => r.Hours ?? 0) : null);
    }

    /// <summary>Deleted (uncounted), inactive and card-less publishers are not in the report.</summary>
    private static bool IsCounted(Publisher publisher) =>
        !publisher.IsExcludedFromStatistics
        && !publisher.IsInactive
        && !(publisher.ActiveServiceYear != 0 && !publisher.HasActiveYearCard);
}
