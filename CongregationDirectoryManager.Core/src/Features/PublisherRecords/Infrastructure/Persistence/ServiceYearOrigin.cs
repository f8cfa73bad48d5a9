namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>How a service year came into the registry; stored as its integer value.</summary>
public enum ServiceYearOrigin
{
    Manual = 0,
    Imported = 1,
}
