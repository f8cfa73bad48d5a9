namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>Whether "Create Service Year" added the year or found it already there.</summary>
public enum CreateServiceYearOutcome
{
    Created,
    AlreadyExists,
}
