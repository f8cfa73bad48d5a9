using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;

/// <summary>What to write for a visit: the group sheets always, the optional sheets as chosen.</summary>
public sealed record CircuitOverseerVisitExportRequest(
    int Year,
    string DestinationFolder,
    bool IncludeUngroupedFile,
    bool IncludeInactiveFile,
    bool IncludePioneersFile,
    bool IncludeInactivePioneers,
    bool ForCircuitOverseer,
    string? Password);

/// <summary>Writes the visit sheets as PDF files, each group's S-21 cards beside its sheet.</summary>
public interface ICircuitOverseerVisitExportService
{
    Task<CircuitOverseerVisitExportSummary> ExportAsync(
        CircuitOverseerVisitExportRequest request,
        IProgress<ExportProgress>? progress = null,
        CancellationToken cancellationToken = default);
}
