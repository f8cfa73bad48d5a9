using System.Collections.Generic;
using System.Linq;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>The outcome for one service year of one publisher.</summary>
/// <param name="ServiceYear">The service year.</param>
/// <param name="Action">What was decided for that year.</param>
/// <param name="ServiceYearCreated">True when this import created the year.</param>
/// <param name="MonthsFilled">Number of months filled in.</param>
/// <param name="MonthsKept">Number of months kept.</param>
public sealed record PublisherS21YearOutcome(
    int ServiceYear,
    PublisherS21CardAction Action,
    bool ServiceYearCreated,
    int MonthsFilled,
    int MonthsKept);

/// <summary>The outcome for one publisher's whole S-21.</summary>
/// <param name="PublisherKey">The publisher's matching key.</param>
/// <param name="DisplayName">Name on the section.</param>
/// <param name="PublisherCreated">True when this import created the publisher.</param>
/// <param name="PublisherRestored">True when a soft-deleted publisher was restored.</param>
/// <param name="Reactivated">True when the publisher was reactivated.</param>
/// <param name="GroupChanged">True when the publisher's group changed.</param>
/// <param name="Years">One entry per service year.</param>
/// <param name="CardsWithoutGroup">1 when the active year's card was written with no group, else 0.</param>
public sealed record PublisherS21ImportOutcome(
    string PublisherKey,
    string DisplayName,
    bool PublisherCreated,
    bool PublisherRestored,
    bool Reactivated,
    bool GroupChanged,
    IReadOnlyList<PublisherS21YearOutcome> Years,
    int CardsWithoutGroup = 0)
{
    /// <summary>Years that got a new card.</summary>
    public int NewCards => Years.Count(y => y.Action == PublisherS21CardAction.NewCard);

    /// <summary>Existing (or restored) cards that took months from the sheets.</summary>
    public int FilledCards => Years.Count(y => y.Action is PublisherS21CardAction.Fill or PublisherS21CardAction.Restore);

    public int UnchangedCards => Years.Count(y => y.Action == PublisherS21CardAction.Unchanged);

    /// <summary>True when nothing was created, restored, reactivated or regrouped and every year is unchanged.</summary>
    public bool IsUnchanged => !PublisherCreated && !PublisherRestored && !Reactivated
        && !GroupChanged && Years.All(y => y.Action == PublisherS21CardAction.Unchanged);
}
