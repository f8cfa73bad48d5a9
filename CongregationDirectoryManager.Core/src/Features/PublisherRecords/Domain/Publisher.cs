/*
 * Models one publisher as an immutable record and derives its display and per-year values once, at
 * construction. The active service year picks a card from ServiceYearCards. That card feeds both
 * ActiveCard and the flattened Details. The card's removal month then decides whether a deleted
 * publisher still counts in statistics.
 */
using System.Collections.Immutable;
using JwPdfManagement.Documents.S21;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

public sealed partial record Publisher(
    string Key,
    string DisplayName,
    int? ActiveGroupNumber,
    bool IsInactive,
    int? InactiveOriginalYear,
    string? PersonName,
    string? DateOfBirth,
    string? DateOfBaptism,
    Gender? Gender,
    ImmutableArray<int> ServiceYears,
    ImmutableArray<ServiceYearCard> ServiceYearCards,
    int ActiveServiceYear)
{
    /// <summary>
    /// Inactive takes precedence over any group number, and a publisher with neither gets "(root)".
    /// </summary>
    public string GroupDisplayName { get; } = IsInactive
        ? "Nieczynni"
        : ActiveGroupNumber is { } n ? ServiceGroupNaming.Label(n) : "(root)";
    public bool IsDeleted { get; init; }
    public bool IsPersonDeleted { get; init; }
    /// <summary>
    /// Deleted with a RemovalMonth set means still counted, so not excluded; deleted without one
    /// means excluded.
    /// </summary>
    public bool IsExcludedFromStatistics => IsDeleted && !IsCountedUntilRemoval;
    /// <summary>A removal with a removal month keeps the publisher counted up to that month.</summary>
    public bool IsCountedUntilRemoval => Details.RemovalMonth is not null;
    public bool IsTransferred { get; init; }
    /// <summary>
    /// A year of 0 is treated as no active year.
    /// </summary>
    public bool HasActiveYearCard =>
        ActiveServiceYear != 0 && !ServiceYears.IsDefaultOrEmpty && ServiceYears.Contains(ActiveServiceYear);

    /// <summary>
    /// Evaluated once at construction, so a `with` copy that changes ActiveServiceYear or
    /// ServiceYearCards keeps the earlier ActiveCard and Details.
    /// </summary>
    public ServiceYearCard? ActiveCard { get; } = FindCard(ServiceYearCards, ActiveServiceYear);
    public PublisherDetails Details { get; } = BuildDetails(
        PersonName, DateOfBirth, DateOfBaptism, Gender,
        FindCard(ServiceYearCards, ActiveServiceYear));
    public string FoldedDisplayName { get; } = DiacriticFolding.Fold(DisplayName);

    private static ServiceYearCard? FindCard(ImmutableArray<ServiceYearCard> cards, int year)
    {
        // Enumerating a default ImmutableArray throws, so both default and empty arrays return
        // null here.
        if (cards.IsDefaultOrEmpty)
            return null;
        // If several cards share the year, the first one wins.
        foreach (var card in cards)
            if (card.ServiceYear == year)
                return card;
        return null;
    }

    /// <summary>
    /// With no card, card fields become null, Appointments becomes None and Months becomes empty.
    /// </summary>
    private static PublisherDetails BuildDetails(
        string? personName,
        string? dateOfBirth,
        string? dateOfBaptism,
        Gender? gender,
        ServiceYearCard? card) =>
        new(
            PersonName: personName,
            ServiceYear: card?.ServiceYearRaw,
            DateOfBirth: dateOfBirth,
            DateOfBaptism: dateOfBaptism,
            Gender: gender,
            Hope: card?.Hope,
            Appointments: card?.Appointments ?? AppointmentType.None,
            TotalRemarks: card?.TotalRemarks,
            Months: card?.Months ?? ImmutableArray<MonthlyRecord>.Empty,
            PioneerServiceStartMonth: card?.PioneerServiceStartMonth,
            PioneerServiceEndMonth: card?.PioneerServiceEndMonth,
            ServiceStartMonth: card?.ServiceStartMonth,
            ServiceEndMonth: card?.ServiceEndMonth,
            ServiceResumeMonth: card?.ServiceResumeMonth,
            RemovalMonth: card?.RemovalMonth);
}
