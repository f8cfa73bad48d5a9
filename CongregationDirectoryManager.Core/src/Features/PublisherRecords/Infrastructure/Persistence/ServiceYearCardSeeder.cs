using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;

/// <summary>
/// Tworzy pustą kartę roku służby dla nowego wpisu roku.
///
/// <para>Z karty wzorcowej przejmowane są wyłącznie <c>Hope</c> i
/// <c>Appointments</c>. Miesiące zaczynają <b>puste</b>: bez uczestnictwa,
/// studiów, godzin i uwag.</para>
/// </summary>
internal static class ServiceYearCardSeeder
{
    /// <summary>
    /// Builds an unsaved card with one empty month per entry in ServiceMonthNames.All. When seed is
    /// null, Hope is null and Appointments is None.
    /// </summary>
    public static ServiceYearCardEntity BuildEmptyCard(ServiceYearEntity registry, ServiceYearCardEntity? seed)
    {
        var card = new ServiceYearCardEntity
        {
            ServiceYear = registry,
            Hope = seed?.Hope,
            Appointments = seed?.Appointments ?? AppointmentType.None,
            TotalRemarks = null,
            SourcePdfPath = null
        };

        // ordinal is the zero-based position in ServiceMonthNames.All, and it is stored as
        // ServiceMonth.
        for (var ordinal = 0; ordinal < ServiceMonthNames.All.Length; ordinal++)
        {
            card.Months.Add(new MonthlyRecordEntity
            {
                ServiceMonth = ordinal,
                Participation = ServiceParticipation.None,
                BibleStudies = null,
                AuxiliaryPioneer = false,
                Hours = null,
                Remarks = null
            });
        }

        return card;
    }

    /// <summary>
    /// Karta, z której seeduje się nowy wpis roku: karta najbliższego istniejącego
    /// roku PRZED <paramref name="newYear"/>; gdy takiej brak (dodawanie z przodu
    /// listy albo do pustej bazy), karta najstarszego istniejącego roku.
    /// Karta bez roku liczy się jako rok 0.
    /// </summary>
    public static ServiceYearCardEntity? SelectSeedCard(IReadOnlyCollection<ServiceYearCardEntity> cards, int newYear)
    {
        // First pass: take the latest year strictly before newYear. For years 2021, 2023 and 2025
        // with newYear 2024, this picks 2023.
        ServiceYearCardEntity? bestAfter = null;
        var bestAfterYear = int.MinValue;
        foreach (var card in cards)
        {
            // A card without a ServiceYear counts as year 0, so it can still be chosen for any
            // positive newYear.
            var year = card.ServiceYear?.Year ?? 0;
            // Because of <=, the first card met keeps the place when two cards share a year.
            if (year >= newYear || year <= bestAfterYear)
            {
                continue;
            }

            bestAfter = card;
            bestAfterYear = year;
        }

        if (bestAfter is not null)
        {
            return bestAfter;
        }

        // Fallback when no card is earlier than newYear: take the smallest year, with ties again
        // keeping the first card met. An empty collection returns null.
        ServiceYearCardEntity? bestBefore = null;
        var bestBeforeYear = int.MaxValue;
        foreach (var card in cards)
        {
            var year = card.ServiceYear?.Year ?? 0;
            if (year >= bestBeforeYear)
            {
                continue;
            }

            bestBefore = card;
            bestBeforeYear = year;
        }

        return bestBefore;
    }
}
