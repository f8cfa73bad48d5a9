namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

/// <summary>
/// One institution×month count row as it travels between the persistence
/// port and the PDF adapter.
/// </summary>
public sealed record FacilityMonthlyCount(
    int FacilityId,
    int ServiceYear,
    int MonthOrdinal,
    int Interested,
    int Publishers,
    int Baptized,
    string Note);
