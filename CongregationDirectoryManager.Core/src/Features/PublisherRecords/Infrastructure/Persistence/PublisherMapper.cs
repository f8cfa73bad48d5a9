using System.Collections.Immutable;
using System.Runtime.InteropServices;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain.Contacts;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// Entity ⇄ domain. <c>ToDomain(entity, activeYear)</c> materialises the aktywna kartka: the stored
/// card for that year when there is one (its months ordered), else an empty shell (all blank months).
/// </summary>
internal static class PublisherMapper
{
    /// <summary>
    /// Only one card per year is looked for; activeYear 0 or below means no active card, so every
    /// soft-deleted card is dropped and no empty shell is added.
    /// </summary>
    public static Publisher ToDomain(PublisherEntity entity, int activeYear)
    {
        // The card for the active year, if there is one. It is kept even when soft-deleted;
        // every other soft-deleted card is left out.
        var activeEntityCard = activeYear > 0
            ? entity.Cards.FirstOrDefault(c => c.ServiceYear is { } y && y.Year == activeYear)
            : null;

        // Ordered by year so the card list runs oldest first; a card with no loaded ServiceYear
        // sorts as year 0 and maps to year 0.
        var cards = entity.Cards
            .Where(c => !c.IsDeleted || c == activeEntityCard)
            .OrderBy(c => c.ServiceYear?.Year ?? 0)
            .Select(ToCard)
            .ToImmutableArray();
        // Years come from the stored cards only, taken before the empty shell is added, so a year
        // with no stored card is never listed here.
        var years = cards.Select(c => c.ServiceYear).ToImmutableArray();

        // The empty shell goes last, after the ordered stored cards, so it is not kept in year
        // order with them.
        var serviceYearCards = activeYear > 0 && !cards.Any(c => c.ServiceYear == activeYear)
            ? cards.Add(EmptyCardFor(activeYear))
            : cards;

        // The group number comes from the active card only; with no stored card for the year it
        // stays null.
        return new Publisher(
            entity.IdentityHash,
            BuildDisplayName(entity),
            activeEntityCard?.ServiceGroup?.Number,
            IsInactive: entity.InactiveCard is { IsDeleted: false }, // a live inactive card ⇒ row-level mark (a soft-deleted one is read when filters are ignored)
            InactiveOriginalYear: entity.InactiveCard?.OriginalYear,
            PersonName: entity.PersonName,
            DateOfBirth: entity.DateOfBirth,
            DateOfBaptism: entity.DateOfBaptism,
            Gender: entity.Gender,
            ServiceYears: years,
            ServiceYearCards: serviceYearCards,
            ActiveServiceYear: activeYear)
        {
            // Soft delete moved to Person: the aktywna kartka of a soft-deleted Person is
            // read-only, like the plan view. The legacy per-card flag still counts.
            IsDeleted = entity.IsDeleted || activeEntityCard?.IsDeleted == true,
            IsPersonDeleted = entity.IsDeleted,
            // A not-returned Transfer marks the wavet; a returned one doesn't (its history stays).
            IsTransferred = entity.Transfers.Any(t => t.IsOpen)
        };
    }

    /// <summary>
    /// An empty kartka for a service year the Person has no card for yet: the year's 12 service
    /// months, all blank — the active row of the view.
    /// </summary>
    private static ServiceYearCard EmptyCardFor(int year)
    {
        // The builder is sized to the month count, which MoveToImmutable requires; it throws if
        // the count added differs from that capacity.
        var months = ImmutableArray.CreateBuilder<MonthlyRecord>(ServiceMonthNames.All.Length);
        foreach (var m in ServiceMonthNames.All)
            months.Add(new MonthlyRecord(m, ServiceMonthNames.Map[m], ServiceParticipation.None, "", false, null, ""));
        // The year label uses the invariant culture so the same year always prints the same
        // digits.
        return new ServiceYearCard(year, year.ToString(System.Globalization.CultureInfo.InvariantCulture),
            null, AppointmentType.None, null, months.MoveToImmutable());
    }

    /// <summary>
    /// The arrays are wrapped without copying; they are fresh arrays here, so nothing else holds
    /// them.
    /// </summary>
    public static ContactInfo ToContactInfo(PublisherEntity entity) =>
        new(
            entity.Address,
            ImmutableCollectionsMarshal.AsImmutableArray(entity.Phones.Select(p => p.Value).ToArray()),
            ImmutableCollectionsMarshal.AsImmutableArray(entity.Emails.Select(e => e.Value).ToArray()),
            ImmutableCollectionsMarshal.AsImmutableArray(
                entity.EmergencyContacts.Select(c => new EmergencyContact(c.Name, c.Phone)).ToArray()));

    /// <summary>
    /// Months are ordered by their stored ordinal, since the rows come back in no guaranteed order.
    /// </summary>
    private static ServiceYearCard ToCard(ServiceYearCardEntity card) => new(
        card.ServiceYear?.Year ?? 0,
        card.ServiceYear?.Year.ToString(System.Globalization.CultureInfo.InvariantCulture),
        card.Hope,
        card.Appointments,
        card.TotalRemarks,
        card.Months.OrderBy(m => m.ServiceMonth).Select(ToMonth).ToImmutableArray(),
        card.CorrectedFromYear,
        card.PioneerServiceStartMonth,
        card.PioneerServiceEndMonth,
        card.ServiceStartMonth,
        card.ServiceEndMonth,
        card.ServiceResumeMonth,
        ServiceYearCardPeriods.CountedRemovalMonth(card));

    /// <summary>
    /// ServiceMonthNames.Map must hold every month FromOrdinal can return, or the lookup throws.
    /// </summary>
    private static MonthlyRecord ToMonth(MonthlyRecordEntity month)
    {
        var serviceMonth = ServiceMonthOrdinal.FromOrdinal(month.ServiceMonth);
        return new MonthlyRecord(
            serviceMonth,
            ServiceMonthNames.Map[serviceMonth],
            month.Participation,
            month.BibleStudies,
            month.AuxiliaryPioneer,
            month.Hours,
            month.Remarks,
            month.OtherActivityHours,
            month.OtherActivityDescription,
            month.IllnessDays,
            month.VacationDays);
    }

    /// <summary>
    /// Prefers the stored <c>DisplayName</c> — it preserves the original pdf name order, which can’t
    /// be recovered reliably (e.g. a name that begins with a two-word first name). Falls back to
    /// a first/last swap of the straightforward single-word cases, and to the "(bez nazwiska)"
    /// placeholder when no name is stored at all.
    /// </summary>
    private static string BuildDisplayName(PublisherEntity entity)
    {
        // A whitespace-only DisplayName counts as absent and falls through to the swap.
        if (!string.IsNullOrWhiteSpace(entity.DisplayName))
            return entity.DisplayName;
        if (!string.IsNullOrWhiteSpace(entity.PersonName))
            return DiacriticFolding.ToTitleCase(SwapNameParts(entity.PersonName));
        return "(bez nazwiska)";
    }

    /// <summary>Naïve 2-token swap for display (`Surname First` → `First Surname`); leaves other names untouched.</summary>
    private static string SwapNameParts(string name)
    {
        // Splitting into at most 2 parts keeps every token after the first together: "Kowalska
        // Anna Maria" becomes "Anna Maria Kowalska"; a single word is returned unchanged.
        var parts = name.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        return parts.Length == 2 ? $"{parts[1]} {parts[0]}" : name;
    }
}
