namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>What the import does with one row.</summary>
public enum ContactRowAction
{
    /// <summary>Write the chosen fields to the target publisher.</summary>
    Update,

    /// <summary>Add the row as a new active publisher.</summary>
    CreateActive,

    /// <summary>Add the row as a new inactive publisher.</summary>
    CreateInactive,

    Skip,
}
