namespace CongregationDirectoryManager.Core.Features.MinistryReporting.Domain;

/// <summary>
/// Congregation-level "Grand Total" of the S-21 — the per-category figures
/// summed across all visible groups, plus the closing count footer.
/// </summary>
/// <param name="Publishers">Sum of all "Publisher" rows.</param>
/// <param name="AuxiliaryPioneers">Sum of all Aux Pioneer rows.</param>
/// <param name="RegularPioneers">Sum of all Reg Pioneer rows.</param>
/// <param name="TotalPublishers">Total publishers (Publisher + Aux Pioneer + Reg Pioneer).</param>
/// <param name="NoReportCount">Number of publishers with a NoReport status for the selected month.</param>
/// <param name="NoDataCount">Number of publishers with a pending/no-activity status for the selected month.</param>
/// <param name="ActivePublishers">Total publishers minus NoReportCount.</param>
public sealed record MinistryGrandTotal(
    CategoryFigures Publishers,
    CategoryFigures AuxiliaryPioneers,
    CategoryFigures RegularPioneers,
    int TotalPublishers,
    int NoReportCount,
    int NoDataCount,
    int ActivePublishers);
