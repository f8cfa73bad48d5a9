namespace CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;

/// <summary>
/// One service group's part of the ministry report: the figures per category and the closing
/// counts (<see cref="PublishersReceived"/> is the number of publishers whose report was not
/// submitted, <see cref="MissingReportsCount"/> those with nothing recorded yet).
/// </summary>
public sealed record GroupReport(
    string Name,
    CategoryFigures Publishers,
    CategoryFigures AuxiliaryPioneers,
    CategoryFigures RegularPioneers,
    int TotalPublishers,
    int PublishersReceived,
    int MissingReportsCount);
