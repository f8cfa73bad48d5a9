namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;

/// <summary>
/// A regular pioneer's goal figures for the service year: hours counted (service plus credited),
/// the goal for the pioneer months, and the illness and vacation months noted on the card.
/// </summary>
public sealed record CoVisitPioneerGoal(
    string SpanLabel,
    int GoalHours,
    int CurrentHours,
    int Percent,
    int RemainingHours,
    int AverageHoursPerMonth,
    int ServiceHours,
    int ServiceSharePercent,
    int CreditedHours,
    int AdditionalSharePercent,
    int IllnessCount,
    int IllnessDaysTotal,
    int VacationCount,
    int VacationDaysTotal,
    CoVisitPioneerPace Pace);
