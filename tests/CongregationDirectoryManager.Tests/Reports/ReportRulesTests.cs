/*
 * Checks the report rules against small hand-built publishers: the trailing inactivity streak, the
 * pioneer goal analysis, the pioneer list with its auxiliary candidates, and the per-group
 * ministry report. Each publisher carries one 2025 service-year card whose month records are
 * addressed by ordinal from September, so ordinal 6 is March. The fixed March selection or a 15
 * March date anchors each check.
 */
using System.Collections.Immutable;
using CongregationDirectoryManager.Core.Features.MinistryReporting.Application;
using CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Reports.Inactive.Application;
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;
using CongregationDirectoryManager.Core.Features.Reports.Pioneers.Application;
using CongregationDirectoryManager.Core.Features.Reports.Pioneers.Domain;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;
using Xunit;
using P = CongregationDirectoryManager.Core.Features.PublisherRecords.Domain.ServiceParticipation;

namespace CongregationDirectoryManager.Tests.Reports;

public sealed class ReportRulesTests
{
    /// <summary>
    /// Matches ordinal 6 in the month helpers below.
    /// </summary>
    private static readonly ServiceMonthSelection March = new(2025, ServiceMonth.March);

    /// <summary>A publisher of service year 2025 whose months run from September in the given states.</summary>
    private static Publisher Publisher(string name, int? group, AppointmentType appointments, params MonthlyRecord[] months) =>
        Publisher(name, group, appointments, null, months);

    /// <summary>
    /// serviceStart is a month ordinal counted from September; months before it fall outside
    /// service, as the late-start cases show.
    /// </summary>
    private static Publisher Publisher(string name, int? group, AppointmentType appointments, int? serviceStart, params MonthlyRecord[] months)
    {
        var card = new ServiceYearCard(2025, "2025", null, appointments, "", [.. months], ServiceStartMonth: serviceStart);
        return new Publisher(name, name, group, false, null, name, null, null, null, [2025], [card], 2025);
    }

    private static MonthlyRecord Month(int ordinal, P participation, int? hours = null, bool aux = false, string studies = "") =>
        new(ServiceMonthOrdinal.FromOrdinal(ordinal), "", participation, studies, aux, hours, "");

    /// <summary>
    /// Each state's array index becomes its ordinal, so the first state is September and the
    /// seventh is March.
    /// </summary>
    private static MonthlyRecord[] Months(params P[] states) => states.Select((s, i) => Month(i, s)).ToArray();

    [Fact]
    public void Inactivity_counts_trailing_unreported_months_up_to_the_threshold_inclusively()
    {
        var today = new DateTime(2025, 3, 15);
        // September is reported, then October through March are not: a streak of six, which meets
        // a threshold of six but not seven.
        var sixMissing = Publisher("a", 1, 0, Months(P.Participated, P.NotSubmitted, P.NotSubmitted, P.NotSubmitted, P.NotSubmitted, P.NotSubmitted, P.NotSubmitted));
        // April–August lie in the future and are skipped; a report breaks the run.
        var withFuture = Publisher("b", 1, 0, Months(P.NotSubmitted, P.NotSubmitted, P.NotSubmitted, P.NotSubmitted, P.Participated, P.NotSubmitted, P.NotSubmitted, P.NotSubmitted, P.NotSubmitted, P.NotSubmitted));
        // Service starting in December: September–November are outside and stop the count.
        var lateStart = Publisher("c", 1, 0, 3, Months(P.NotSubmitted, P.NotSubmitted, P.NotSubmitted, P.NotSubmitted, P.NotSubmitted, P.NotSubmitted, P.NotSubmitted));

        Assert.Equal((true, 6), Tuple(InactivePublisherDetector.Detect(sixMissing, today, 6)));
        Assert.False(InactivePublisherDetector.Detect(sixMissing, today, 7).IsInactiveCandidate);
        // withFuture reports in January (ordinal 4), leaving February and March, a streak of two
        // under three; lateStart counts December through March, four months, short of six.
        Assert.Equal((false, 2), Tuple(InactivePublisherDetector.Detect(withFuture, today, 3)));
        Assert.Equal((false, 4), Tuple(InactivePublisherDetector.Detect(lateStart, today, 6)));
        Assert.Equal(["a"], new InactivePublisherListService().Build([sixMissing, withFuture, lateStart], today, 6).Select(i => i.DisplayName));

        static (bool, int) Tuple(Core.Features.Reports.Inactive.Domain.InactivityStatus s) => (s.IsInactiveCandidate, s.Streak);
    }

    [Fact]
    public void Pioneer_analysis_prorates_the_goal_to_the_pioneer_months_and_rates_the_forecast()
    {
        PioneerMonthInput Hours(int ordinal, int hours) => new(ordinal, hours, null, P.Participated);
        var goals = PioneerGoalSettings.Default;

        // Six months of 50 hours give 6 × 50 = 300 so far, and the average over twelve months
        // forecasts 600; at 48 a month the rating drops to PonizejSredniej.
        var onTrack = PioneerAnalysisCalculator.Compute([.. Enumerable.Range(0, 6).Select(o => Hours(o, 50))], 5, PioneerServicePeriod.FullYear, goals);
        var average = PioneerAnalysisCalculator.Compute([.. Enumerable.Range(0, 6).Select(o => Hours(o, 48))], 5, PioneerServicePeriod.FullYear, goals);
        // Pioneer from December: September–November don't count, the goals are halved over the six-month
        // window, and the forecast still extrapolates the average over twelve months.
        var lateStart = PioneerAnalysisCalculator.Compute([.. Enumerable.Range(0, 6).Select(o => Hours(o, 45))], 5, new PioneerServicePeriod(3, null), goals);

        Assert.Equal((300, 600, PioneerAnalysisStatus.NaDobrejDrodze), (onTrack.ThresholdSumYtd, onTrack.ForecastYearEnd, onTrack.ComputedStatus));
        Assert.Equal(PioneerAnalysisStatus.PonizejSredniej, average.ComputedStatus);
        // Only ordinals 3 to 5 count, so 3 × 45 = 135 over three active months, while the
        // twelve-month forecast is 45 × 12 = 540.
        Assert.Equal((135, 3, 300, 280), (lateStart.ThresholdSumYtd, lateStart.ActivePioneerMonths, lateStart.ProratedGoal, lateStart.ProratedThreshold));
        Assert.Equal((540, PioneerAnalysisStatus.NaDobrejDrodze), (lateStart.ForecastYearEnd, lateStart.ComputedStatus));
        Assert.True(lateStart.IsBelowReference);
    }

    [Fact]
    public void Pioneer_list_sorts_by_appointment_first_then_the_months_auxiliary_mark_and_gates_by_service()
    {
        // Three publishers share one auxiliary-marked March record with 30 hours, so only
        // appointment and service start tell them apart.
        var aux = Month(6, P.Participated, 30, aux: true);
        var special = Publisher("Special", 1, AppointmentType.SpecialPioneer, aux);
        var auxiliary = Publisher("Aux", 2, 0, aux);
        // Service starts at ordinal 7 (April), after March, so Later is left out of the list
        // despite the mark.
        var notYetInService = Publisher("Later", 2, 0, 7, aux);
        var plain = Publisher("Plain", 1, 0, Month(6, P.Participated));
        var service = new PioneerListService();

        var list = service.Build([special, auxiliary, notYetInService, plain], March, out var anomalies);

        Assert.Empty(anomalies);
        // Special's appointment outranks the month's auxiliary mark and sorts ahead of Aux; Plain,
        // unmarked, is not listed.
        Assert.Equal([("Special", PioneerCategory.Special), ("Aux", PioneerCategory.Auxiliary)], list.Select(i => (i.DisplayName, i.Category)));
        // Both pioneers are left out of the candidates, leaving Plain.
        Assert.Equal(["Plain"], service.GetAuxiliaryPioneerCandidates([special, auxiliary, plain], March).Select(c => c.DisplayName));
    }

    [Fact]
    public void Ministry_report_counts_reports_studies_and_pioneer_hours_per_group_and_in_total()
    {
        // Group 1 has a publisher, a regular pioneer with 52 hours and an unsubmitted March; group
        // 2 has an auxiliary pioneer with 15 hours and E, whose only record is February.
        var publishers = new[]
        {
            Publisher("A", 1, 0, Month(6, P.Participated, studies: "2")),
            Publisher("B", 1, AppointmentType.RegularPioneer, Month(6, P.Participated, 52, studies: "3")),
            Publisher("C", 1, 0, Month(6, P.NotSubmitted)),
            Publisher("D", 2, 0, Month(6, P.Participated, 15, aux: true, studies: "1")),
            Publisher("E", 2, 0, Month(5, P.Participated)),
        };

        var report = new MinistryReportService().Build(publishers, March, out _);

        var first = report.Groups[0];
        Assert.Equal((new CategoryFigures(1, 2, null), new CategoryFigures(1, 3, 52)), (first.Publishers, first.RegularPioneers));
        // C's NotSubmitted record is not counted as missing, whereas in group 2 E's absent March
        // record is.
        Assert.Equal((3, 1, 0), (first.TotalPublishers, first.PublishersReceived, first.MissingReportsCount));
        Assert.Equal((new CategoryFigures(1, 1, 15), 1), (report.Groups[1].AuxiliaryPioneers, report.Groups[1].MissingReportsCount));
        // The summary adds both groups' category figures; regular pioneers (1, 3, 52) come from B
        // alone.
        Assert.Equal(new MinistryGrandTotal(new(1, 2, null), new(1, 1, 15), new(1, 3, 52), 5, 1, 1, 4), report.Summary);
        // Records exist for February and March, and March comes first.
        Assert.Equal(March, new MinistryReportService().GetAvailableMonths(publishers)[0]);
    }
}
