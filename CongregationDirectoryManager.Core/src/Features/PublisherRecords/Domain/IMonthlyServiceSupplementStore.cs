using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// Persistence for monthly service values that the S-21 model has no place for.
/// </summary>
public interface IMonthlyServiceSupplementStore
{
    /// <summary>
    /// One pass over the table. Keys are identity-hash + service year.
    /// </summary>
    MonthlySupplementSnapshot LoadAll();

    /// <summary>
    /// Returns the months stored for one person and service year.
    /// </summary>
    IReadOnlyDictionary<ServiceMonth, MonthlySupplement> Get(string identityHash, int serviceYear);

    /// <summary>
    /// Stores one month's supplement for one person and service year.
    /// </summary>
    void Save(string identityHash, int serviceYear, ServiceMonth month, MonthlySupplement supplement);
}
