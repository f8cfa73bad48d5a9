/*
 * Holds one publisher's pioneer-analysis results as an immutable positional record: year-to-date
 * hours and thresholds, prorated targets, computed and effective status, flags and
 * help-conversation notes.
 */
namespace CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;

using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;

/// <summary>
/// As a record, two rows are equal when every positional value matches. Callers may omit the
/// trailing absence, review and window values, which then read as zero, empty or false, while
/// SpanLabel keeps its fixed default label.
/// </summary>
public sealed record PioneerAnalysisRow(
    int PublisherId,
    string Key,
    string DisplayName,
    string GroupLabel,
    int ServiceHoursYtd,
    int CreditedHoursYtd,
    int ThresholdSumYtd,
    int ActivePioneerMonths,
    int ReportedMonths,
    double AveragePerMonth,
    int ForecastYearEnd,
    int ProratedThreshold,
    int ProratedGoal,
    PioneerAnalysisStatus ComputedStatus,
    PioneerAnalysisStatus EffectiveStatus,
    bool SpecialConsideration,
    bool LimitedCircumstances,
    bool HasStatusOverride,
    bool IsHighlighted,
    bool IsToConsider,
    DateTime? HelpConversationDate,
    string HelpConversationNotes,
    string SpanLabel = "cały rok",
    string IllnessLabel = "",
    int IllnessCount = 0,
    int IllnessDaysTotal = 0,
    string VacationLabel = "",
    int VacationCount = 0,
    int VacationDaysTotal = 0,
    bool EndedBeforeReview = false,
    int UnreportedMonths = 0,
    int WindowTargetHours = 0,
    double RequiredAveragePerRemainingMonth = 0.0,
    double AverageShortfall = 0.0);
