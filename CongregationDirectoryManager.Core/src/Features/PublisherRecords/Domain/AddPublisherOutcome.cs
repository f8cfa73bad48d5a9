namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>What an add-publisher operation found: a new record, or one already on file.</summary>
public enum AddPublisherOutcome
{
    Created,
    ExistingActive,
    ExistingInactive,
}
