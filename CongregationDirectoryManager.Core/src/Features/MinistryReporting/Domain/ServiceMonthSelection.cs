using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;

/// <summary>
/// Selected <see cref="ServiceMonth"/> within a service year.
/// </summary>
public readonly record struct ServiceMonthSelection(
    int ServiceYear,
    ServiceMonth Month);
