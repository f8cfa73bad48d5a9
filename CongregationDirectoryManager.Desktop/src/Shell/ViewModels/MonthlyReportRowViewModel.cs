using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>One choice for a report row: write it to a publisher, or skip it.</summary>
public sealed record MonthlyReportActionOption(MonthlyReportRowAction Action, string TargetKey, string Label)
{
    public override string ToString() => Label;
}

/// <summary>
/// One row of a monthly-report file in the import preview: the person on the sheet, the values
/// read, and where they go. A matched row writes to its publisher; any other row waits for the
/// user to pick one, or is skipped.
/// </summary>
public sealed partial class MonthlyReportRowViewModel : ObservableObject
{
    public MonthlyReportRowViewModel(MonthlyReportScanRow row, IReadOnlyList<MonthlyReportPublisher> known)
    {
        Row = row;
        var candidates = row.Candidates.Count > 0 ? row.Candidates : known;
        ActionOptions = candidates.Select(p => new MonthlyReportActionOption(MonthlyReportRowAction.Write, p.Key, p.DisplayName))
            .Append(new MonthlyReportActionOption(MonthlyReportRowAction.Skip, "", Strings.SkippedLabel))
            .ToList();
        _selectedAction = row.MatchedPublisherKey is { } key ? ActionOptions.First(o => o.TargetKey == key) : null;
    }

    public MonthlyReportScanRow Row { get; }
    public MonthlyReportMatchStatus Status => Row.Status;
    public string DisplayName => Row.Raw.DisplayName;
    public string Participated => Row.Raw.Participated;
    public string BibleStudies => Row.Raw.BibleStudies;
    public string AuxiliaryPioneer => Row.Raw.AuxiliaryPioneer;
    public string Hours => Row.Raw.Hours;
    public string Remarks => Row.Raw.Remarks;
    public IReadOnlyList<MonthlyReportActionOption> ActionOptions { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsSkipped), nameof(IsReady), nameof(IsBlocked), nameof(NeedsPublisherSelection))]
    private MonthlyReportActionOption? _selectedAction;

    /// <summary>The row as the import's preview projects it: the values it refuses and why.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasWarnings), nameof(IssueSummary), nameof(StudiesWarn), nameof(HoursWarn))]
    private MonthlyReportProjectedRow? _projected;

    public bool HasWarnings => Projected is { Warnings.Count: > 0 };
    public string IssueSummary => string.Join(Environment.NewLine, Projected?.Warnings ?? []);
    public bool StudiesWarn => IsDropped(MonthlyReportImportService.StudiesLabel);
    public bool HoursWarn => IsDropped(MonthlyReportImportService.HoursLabel);

    private bool IsDropped(string label) => Projected?.Fields.Any(f => f.Dropped && f.Label == label) == true;

    public bool IsSkipped => SelectedAction?.Action == MonthlyReportRowAction.Skip;
    public bool IsReady => SelectedAction is not null;
    public bool IsBlocked => SelectedAction is null;
    public bool NeedsPublisherSelection => SelectedAction is null;
    public bool IsEditable => !IsSkipped;

    public MonthlyReportRowDecision? ToDecision() => SelectedAction is null
        ? null
        : new MonthlyReportRowDecision(Row.RowId, SelectedAction.Action, SelectedAction.TargetKey);
}
