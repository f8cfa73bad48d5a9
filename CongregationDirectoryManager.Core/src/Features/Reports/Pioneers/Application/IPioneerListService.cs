using CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Reports.Pioneers.Domain;

namespace CongregationDirectoryManager.Core.Features.Reports.Pioneers.Application;

/// <summary>Builds the pioneer list of a month from the loaded publishers.</summary>
public interface IPioneerListService
{
    IReadOnlyList<ServiceMonthSelection> GetAvailableMonths(IReadOnlyList<Publisher> publishers);

    IReadOnlyList<PioneerListItem> Build(
        IReadOnlyList<Publisher> publishers,
        ServiceMonthSelection month,
        out IReadOnlyList<string> anomalies);

    /// <summary>Publishers of the month who are not pioneers and may be marked auxiliary pioneers.</summary>
    IReadOnlyList<PioneerCandidateItem> GetAuxiliaryPioneerCandidates(
        IReadOnlyList<Publisher> publishers,
        ServiceMonthSelection month);
}
