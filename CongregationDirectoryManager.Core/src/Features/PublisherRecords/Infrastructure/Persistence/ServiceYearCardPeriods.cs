using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// Pochodne pól karty roku służby: przechowywany i skuteczny zakres
/// pionierowania, granice służby oraz miesiąc, od którego usunięta karta
/// przestaje liczyć służbę.
/// </summary>
internal static class ServiceYearCardPeriods
{
    /// <summary>Nazwa filtra zapytań dla usuniętych kart, zdejmowanego w
    /// <see cref="IncludingRemoved"/>.</summary>
    public const string SoftDeleteFilter = "CardSoftDelete";

    /// <summary>Przechowywany zakres pionierowania karty, zanim zostanie przycięty
    /// do granic roku.</summary>
    public static PioneerServicePeriod StoredPioneerPeriod(this ServiceYearCardEntity card) =>
        new(card.PioneerServiceStartMonth, card.PioneerServiceEndMonth);

    /// <summary>Granice służby karty jako obiekt wartości.</summary>
    public static ServiceBounds Bounds(this ServiceYearCardEntity card) =>
        new(card.ServiceStartMonth, card.ServiceEndMonth, card.ServiceResumeMonth, card.CountedRemovalMonth());

    /// <summary>
    /// Miesiąc usunięcia karty, gdy karta jest usunięta; dla karty nieusuniętej
    /// <see langword="null"/>.
    /// </summary>
    public static int? CountedRemovalMonth(this ServiceYearCardEntity card) =>
        card.IsDeleted ? card.RemovalMonth : null;

    /// <summary>
    /// Karty razem z usuniętymi, które mają miesiąc usunięcia. Zdejmuje wyłącznie
    /// filtr <see cref="SoftDeleteFilter"/>.
    /// </summary>
    public static IQueryable<ServiceYearCardEntity> IncludingRemoved(this IQueryable<ServiceYearCardEntity> cards) =>
        cards.IgnoreQueryFilters([SoftDeleteFilter])
            .Where(c => !c.IsDeleted || c.RemovalMonth != null);

    /// <summary>
    /// Zakres pionierowania skutkujący na karcie: przechowywany zakres przycięty
    /// do granic służby karty.
    /// </summary>
    public static PioneerServicePeriod EffectivePioneerPeriod(this ServiceYearCardEntity card) =>
        card.StoredPioneerPeriod().ClippedTo(card.Bounds());
}
