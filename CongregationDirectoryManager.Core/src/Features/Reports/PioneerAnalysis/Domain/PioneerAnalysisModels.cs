/*
 * Turns a pioneer's month records into year-to-date comparison figures, with no IO or UI involved.
 * Compute takes month inputs, a window end ordinal, a service period and goal settings. It sums
 * hours only for months inside both the clamped window and the pioneer period. It then prorates
 * the goals to the period's active months, averages over the months that were reported, forecasts
 * a twelve-month total and picks a status. Last, it works out the average still needed in the
 * months that have no report.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;

/// <summary>
/// Dane miesiąca (kolejność miesiąca w roku służbowym) — jedyne wejście licznika.
/// Ordinal to kolejność w roku służbowym, nie miesiąc kalendarza.
/// </summary>
public readonly record struct PioneerMonthInput(
    int Ordinal,
    int? Hours,
    int? OtherActivityHours,
    ServiceParticipation Participation);

/// <summary>Czysty wynik analizy porównania — zero zależności IO i UI.</summary>
public readonly record struct PioneerAnalysisComputation(
    int ServiceHoursYtd,
    int CreditedHoursYtd,
    int ThresholdSumYtd,
    int ActivePioneerMonths,
    int ReportedMonths,
    double AveragePerMonth,
    int ForecastYearEnd,
    int ProratedThreshold,
    int ProratedGoal,
    bool IsBelowReference,
    bool IsBelowYearEndThreshold,
    PioneerAnalysisStatus ComputedStatus,
    int UnreportedMonths,
    int WindowTargetHours,
    double RequiredAveragePerRemainingMonth,
    double AverageShortfall);

/// <summary>Parametry porównania — jawne dane wejściowe licznika.</summary>
public readonly record struct PioneerGoalSettings(
    int AnnualGoal,
    int ContinuationThreshold,
    int MonthlyReference)
{
    /// <summary>
    /// Fallback values for AnnualGoal, ContinuationThreshold and MonthlyReference, in that order.
    /// </summary>
    public static PioneerGoalSettings Default { get; } = new(600, 560, 50);
}

/// <summary>
/// Licznik analizy porównania: sumy, średnia, prognoza i status wyliczane wyłącznie
/// z przekazanych miesięcy, okresu służby i progów.
/// </summary>
public static class PioneerAnalysisCalculator
{
    /// <summary>
    /// Highest ordinal in a service year; the window end is clamped to 0..11.
    /// </summary>
    public const int LastWindowOrdinal = 11;
    private const int MonthsInServiceYear = 12;

    /// <param name="months">
    /// Miesiące pionierki — pomijane są te spoza okna oraz spoza okresu służby pioniera.
    /// <paramref name="windowLastOrdinal"/> jest przycinany do 0..11.
    /// </param>
    public static PioneerAnalysisComputation Compute(
        IReadOnlyList<PioneerMonthInput> months,
        int windowLastOrdinal,
        PioneerServicePeriod period,
        PioneerGoalSettings goals)
    {
        ArgumentNullException.ThrowIfNull(months);

        // A window end of 15 becomes 11 (12 window months); -3 becomes 0 (a one-month window).
        int lastOrdinal = Math.Clamp(windowLastOrdinal, 0, LastWindowOrdinal);
        int windowMonths = lastOrdinal + 1;

        int serviceHoursYtd = 0;
        int creditedHoursYtd = 0;
        int reportedMonths = 0;

        foreach (PioneerMonthInput month in months)
        {
            // Entries are not deduplicated, so two inputs with the same ordinal both add to the
            // totals and to the reported count.
            if (month.Ordinal < 0 || month.Ordinal > lastOrdinal || !period.IsPioneerMonth(month.Ordinal))
            {
                continue;
            }

            serviceHoursYtd += month.Hours ?? 0;
            creditedHoursYtd += month.OtherActivityHours ?? 0;
            // A month counts as reported when either value is non-null, even if it is 0; a month
            // with both null adds nothing.
            if (month.Hours.HasValue || month.OtherActivityHours.HasValue)
            {
                reportedMonths++;
            }
        }

        // Active months come from the period rather than from the inputs, so they can exceed the
        // reported months.
        int activeMonths = period.MonthsInWindow(lastOrdinal);
        int thresholdSum = serviceHoursYtd + creditedHoursYtd;
        // Threshold 560 with 6 active months in a 12-month window gives 560 × 6 / 12 = 280.
        int prorThreshold = ProrateTo(goals.ContinuationThreshold, activeMonths, windowMonths);
        int prorGoal = ProrateTo(goals.AnnualGoal, activeMonths, windowMonths);

        // Averages over reported months only; with none reported it returns 0, which avoids
        // dividing by zero.
        double averagePerMonth = reportedMonths == 0
            ? 0
            : (double)thresholdSum / reportedMonths;

        bool isBelowReference = reportedMonths > 0 && averagePerMonth < goals.MonthlyReference;
        // An average of 45.5 gives 45.5 × 12 = 546, rounded away from zero.
        int forecast = reportedMonths == 0
            ? 0
            : (int)Math.Round(averagePerMonth * MonthsInServiceYear, MidpointRounding.AwayFromZero);
        // Compares the actual totals, not the forecast, with the prorated threshold, so it can
        // disagree with the status.
        bool subThreshold = thresholdSum < prorThreshold;
        // With prorated goal 300 and threshold 280, a forecast of 546 is on track, 290 is below
        // average and 270 is below the annual threshold.
        var status = reportedMonths == 0
            ? PioneerAnalysisStatus.PonizejProguRocznego
            : forecast >= prorGoal
                ? PioneerAnalysisStatus.NaDobrejDrodze
                : forecast >= prorThreshold
                    ? PioneerAnalysisStatus.PonizejSredniej
                    : PioneerAnalysisStatus.PonizejProguRocznego;

        // "Co dalej": cel na koniec roku i średnia potrzebna w miesiącach bez sprawozdania.
        int yearEndGoal = ProrateTo(goals.AnnualGoal, activeMonths, MonthsInServiceYear);
        // The year-end goal prorates over 12 months, not over the window: goal 600 with 8 active
        // months gives 400.
        int remainingMonths = Math.Max(0, activeMonths - reportedMonths);
        // With goal 400, 250 hours so far and 3 unreported months, the required average is 150 / 3
        // = 50; it is 0 when no months remain or the goal is met.
        double required = remainingMonths == 0
            ? 0
            : (double)Math.Max(0, yearEndGoal - thresholdSum) / remainingMonths;
        // A required average of 50 against an average of 45 gives a shortfall of 5, and never less
        // than 0.
        double shortfall = Math.Max(0, required - averagePerMonth);

        // WindowTargetHours gets the year-end goal, not the window-prorated goal.
        return new PioneerAnalysisComputation(
            ServiceHoursYtd: serviceHoursYtd,
            CreditedHoursYtd: creditedHoursYtd,
            ThresholdSumYtd: thresholdSum,
            ActivePioneerMonths: activeMonths,
            ReportedMonths: reportedMonths,
            AveragePerMonth: averagePerMonth,
            ForecastYearEnd: forecast,
            ProratedThreshold: prorThreshold,
            ProratedGoal: prorGoal,
            IsBelowReference: isBelowReference,
            IsBelowYearEndThreshold: subThreshold,
            ComputedStatus: status,
            UnreportedMonths: remainingMonths,
            WindowTargetHours: yearEndGoal,
            RequiredAveragePerRemainingMonth: required,
            AverageShortfall: shortfall);
    }

    /// <summary>Wzór: Round(base × miesiące_aktywne / miesiące_okna).</summary>
    private static int ProrateTo(int @base, int activeMonths, int totalMonths)
    {
        // Guards against dividing by zero; Compute always passes 1 or more.
        if (totalMonths <= 0)
        {
            return 0;
        }

        // Midpoints round away from zero: 50 × 1 / 4 = 12.5 gives 13, not 12.
        return (int)Math.Round(
            (double)@base * activeMonths / totalMonths,
            MidpointRounding.AwayFromZero);
    }
}
