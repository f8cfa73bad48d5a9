namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// What an S-21 import does with one service-year card. The import service and the wizard name
/// the same four actions differently, so the second names are aliases of the first.
/// </summary>
public enum PublisherS21CardAction
{
    /// <summary>A new card is created for the year.</summary>
    NewCard,

    /// <summary>Empty months of an existing card are filled in.</summary>
    Fill,

    /// <summary>A deleted card is restored (and filled).</summary>
    Restore,

    /// <summary>The card already holds everything the sheet has.</summary>
    Unchanged,

    Added = NewCard,
    Filled = Fill,
    ReviveCard = Restore,
    IdenticalExists = Unchanged,
}
