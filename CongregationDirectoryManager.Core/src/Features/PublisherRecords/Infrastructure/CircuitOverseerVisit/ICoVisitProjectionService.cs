namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;

/// <summary>Builds the circuit overseer visit sheets of a service year from the stored cards.</summary>
public interface ICoVisitProjectionService
{
    /// <summary>One sheet per service group, in group order.</summary>
    IReadOnlyList<CoVisitGroupFile> BuildGroupFiles(int year, bool includeOutOfRangePioneers);

    /// <summary>The publishers with no group, the inactive publishers, and all regular pioneers.</summary>
    CoVisitFile BuildUngroupedFile(int year);

    CoVisitFile BuildInactiveFile(int year);

    CoVisitFile BuildPioneersFile(int year, bool includeOutOfRangePioneers);
}
