/*
 * Builds export cards from stored publisher and card entities, for both active service-year cards
 * and inactive cards. Personal details come from the publisher and card-level fields come from the
 * card. Each month's remarks are merged with an automatic comment built from that month's
 * other-activity hours and description, illness days and vacation days. Active cards use the
 * pioneer period stored on the card, while inactive cards use FullYear. The label goes through
 * S21DocumentWriter.FormatServiceYear, so a missing or non-positive year becomes an empty label.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

internal static class S21CardMapper
{
    public static S21ExportCard MapActive(PublisherEntity publisher, ServiceYearCardEntity card)
    {
        // The period is read once per card and reused for every month's auto-comment.
        PioneerServicePeriod period = ServiceYearCardPeriods.StoredPioneerPeriod(card);
        // Months are exported in the card's stored order, one export month per stored month, so a
        // month with no stored record gets no row.
        return new S21ExportCard(
            PersonName: publisher.PersonName,
            DateOfBirth: publisher.DateOfBirth,
            DateOfBaptism: publisher.DateOfBaptism,
            Gender: publisher.Gender,
            ServiceYearLabel: S21DocumentWriter.FormatServiceYear(card.ServiceYear?.Year),
            Hope: card.Hope,
            Appointments: card.Appointments,
            TotalRemarks: card.TotalRemarks,
            FormVersion: card.FormVersion,
            Months: card.Months.Select(m => new S21ExportMonth(
                ServiceMonthOrdinal: m.ServiceMonth,
                Participation: m.Participation,
                BibleStudies: m.BibleStudies,
                AuxiliaryPioneer: m.AuxiliaryPioneer,
                Hours: m.Hours,
                Remarks: CongregationDirectoryManager.Core.Shared.MonthAutoComment.MergeIntoRemarks(
                    CongregationDirectoryManager.Core.Shared.MonthAutoComment.Build(
                        period,
                        m.ServiceMonth,
                        m.OtherActivityHours,
                        m.OtherActivityDescription,
                        m.IllnessDays,
                        m.VacationDays),
                    m.Remarks)))
            .ToList());
    }

    /// <summary>
    /// Differs from MapActive in two ways: the year comes from OriginalYear instead of a linked
    /// service-year entity, and every month's auto-comment is built with FullYear.
    /// </summary>
    public static S21ExportCard MapInactive(PublisherEntity publisher, InactiveCardEntity card)
    {
        return new S21ExportCard(
            PersonName: publisher.PersonName,
            DateOfBirth: publisher.DateOfBirth,
            DateOfBaptism: publisher.DateOfBaptism,
            Gender: publisher.Gender,
            ServiceYearLabel: S21DocumentWriter.FormatServiceYear(card.OriginalYear),
            Hope: card.Hope,
            Appointments: card.Appointments,
            TotalRemarks: card.TotalRemarks,
            FormVersion: card.FormVersion,
            Months: card.Months.Select(m => new S21ExportMonth(
                ServiceMonthOrdinal: m.ServiceMonth,
                Participation: m.Participation,
                BibleStudies: m.BibleStudies,
                AuxiliaryPioneer: m.AuxiliaryPioneer,
                Hours: m.Hours,
                Remarks: CongregationDirectoryManager.Core.Shared.MonthAutoComment.MergeIntoRemarks(
                    CongregationDirectoryManager.Core.Shared.MonthAutoComment.Build(
                        CongregationDirectoryManager.Core.Shared.PioneerServicePeriod.FullYear,
                        m.ServiceMonth,
                        m.OtherActivityHours,
                        m.OtherActivityDescription,
                        m.IllnessDays,
                        m.VacationDays),
                    m.Remarks)))
            .ToList());
    }
}
