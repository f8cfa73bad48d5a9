namespace CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;

/// <summary>The live per-year analysis — the rolled-up
/// <see cref="PioneerAnalysisRow"/>s for every group (Pioneer *and* Publisher). Group (Pioneer /
/// Publisher) and within-group ordering are *view* presentation, so the rows carry no group or
/// submission text. Produced by <see cref="IPioneerAnalysisService.GetSnapshot"/>; the view maps the
/// rows to heavy view models. The reference-row and goal-leeway flag rules are tunable numbers,
/// not frozen diagnostics.</summary>
public sealed record PioneerAnalysisSnapshot(
    int Year, int WindowLastOrdinal, IReadOnlyList<PioneerAnalysisRow> Rows)
{
    /// <summary>The empty result (populated / window removed, or no service-year report uploaded).</summary>
    public static PioneerAnalysisSnapshot Empty(int year, int windowLastOrdinal)
        => new(year, windowLastOrdinal, []);
}
