/*
 * Decides whether a publisher counts as inactive from their monthly records. Detect walks back
 * from the newest month to the latest one that is neither in the future nor outside service
 * bounds. From there it counts consecutive NotSubmitted months backward, returning that count and
 * whether it reaches the threshold.
 */
using System;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Reports.Inactive.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Reports.Inactive.Application;

/// <summary>
/// Detects inactivity from monthly participation.
/// </summary>
public static class InactivePublisherDetector
{
    public const int DefaultThreshold = 6;

    public static InactivityStatus Detect(Publisher publisher, DateTime today, int threshold)
    {
        ArgumentNullException.ThrowIfNull(publisher);
        var months = publisher.Details.Months;
        if (months.IsDefaultOrEmpty)
        {
            return InactivityStatus.Active;
        }

        // When the service year string does not parse, no month is treated as being in the future.
        var hasServiceYear = ServiceYearParsing.TryParseServiceYear(publisher.Details.ServiceYear, out var startYear);
        var bounds = publisher.Details.Bounds;

        int lastReported = -1;
        for (int i = months.Length - 1; i >= 0; i--)
        {
            var month = months[i];
            if (hasServiceYear && ServiceMonthCalendar.IsInFuture(month.ServiceMonthKey, startYear, today))
            {
                continue;
            }

            if (IsOutsideService(bounds, month))
            {
                continue;
            }

            lastReported = i;
            break;
        }

        // Every month was in the future or outside service, so there is nothing to count.
        if (lastReported < 0)
        {
            return InactivityStatus.Active;
        }

        int missing = 0;
        for (int i = lastReported; i >= 0; i--)
        {
            var month = months[i];
            // A submitted month or one outside service ends the streak; with threshold 6, six
            // NotSubmitted months before a submitted one give missing 6 and inactive.
            if (month.Participation != ServiceParticipation.NotSubmitted || IsOutsideService(bounds, month))
            {
                break;
            }

            missing++;
        }

        return new InactivityStatus(missing >= threshold, missing);
    }

    private static bool IsOutsideService(ServiceBounds bounds, MonthlyRecord month) =>
        ServiceMonthGating.IsOutsideService(bounds, ServiceMonthOrdinal.ToOrdinal(month.ServiceMonthKey));
}
