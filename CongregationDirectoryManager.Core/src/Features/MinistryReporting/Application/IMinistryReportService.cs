using CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

namespace CongregationDirectoryManager.Core.Features.MinistryReporting.Application;

/// <summary>
/// Builds the ministry report as of the end of a service month.
/// </summary>
public interface IMinistryReportService
{
    IReadOnlyList<ServiceMonthSelection> GetAvailableMonths(IReadOnlyList<Publisher> publishers);

    /// <summary>
    /// Anomalies come back through the out parameter alongside the report instead of stopping the
    /// build.
    /// </summary>
    MinistryReport Build(
        IReadOnlyList<Publisher> publishers,
        ServiceMonthSelection month,
        out IReadOnlyList<string> anomalies);
}
