namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>The registry of service years.</summary>
public interface IServiceYearService
{
    IReadOnlyList<int> ListYears();

    CreateServiceYearResult CreateYear(int year);
}
