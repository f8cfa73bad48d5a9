using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain;

namespace CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;

/// <summary>
/// Builds the pioneer analysis of a service year and keeps the reviewer's annotations per
/// publisher and year. The mutations throw <see cref="PioneerAnalysisException"/> for an unknown
/// year or publisher.
/// </summary>
public interface IPioneerAnalysisService
{
    PioneerAnalysisSnapshot Build(int serviceYear, int windowLastOrdinal, bool includeEnded = false);

    int? LastReportedMonth(int serviceYear);

    void SetFlags(int serviceYear, int publisherId, bool specialConsideration, bool limitedCircumstances);

    void SetStatusOverride(int serviceYear, int publisherId, PioneerAnalysisStatus? status);

    void SetHelpConversation(int serviceYear, int publisherId, DateTime? date, string? notes);
}
