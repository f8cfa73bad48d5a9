namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;

/// <summary>One diff entry describing a manual field's old-vs-new state for a row action.</summary>
public sealed record MonthlyReportFieldChange(
    string Label,
    string OldValue,
    string NewValue,
    bool Changed,
    bool Dropped,
    string DropReason,
    bool Conflict = false,
    bool NeedsResolution = false,
    string OldEditValue = "");
