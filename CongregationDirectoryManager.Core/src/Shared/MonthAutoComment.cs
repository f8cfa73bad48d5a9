namespace CongregationDirectoryManager.Core.Shared;

using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Builds the automatic comment for one pioneer-report month row from the publisher's
/// SSP period and the month's other-activity / sickness / leave columns, and folds it
/// into the remarks text (<see cref="MergeIntoRemarks" />).
/// </summary>
public static class MonthAutoComment {
    /// <summary>
    /// Label used for other-activity hours when no description is given.
    /// </summary>
    private const string OtherActivityFallbackLabel = "Inna służba";

    /// <summary>
    /// Composes the auto-comment lines in order: SSP start / SSP end (when the period
    /// boundary falls on this month), "label: Xh" when
    /// <paramref name="otherActivityHours" /> is positive (the label is the trimmed
    /// <paramref name="otherActivityDescription" /> when non-blank, otherwise
    /// <see cref="OtherActivityFallbackLabel" />), "Choroba: Xd" when
    /// <paramref name="illnessDays" /> is positive, and "Urlop: Xd" when
    /// <paramref name="vacationDays" /> is positive. Lines are joined with "\n".
    /// </summary>
    public static string Build(
        PioneerServicePeriod period,
        int ordinal,
        int? otherActivityHours,
        string? otherActivityDescription,
        int? illnessDays,
        int? vacationDays) {
        // Capacity 5 covers the most lines Build can add: SSP start, SSP end, other activity,
        // illness and vacation.
        var lines = new List<string>(5);

        // Start and end are checked separately, so a one-month period whose start and end are both
        // this ordinal yields both lines, start first.
        if (period.StartOrdinal is { } startOrdinal && startOrdinal == ordinal) {
            lines.Add("Rozpoczęcie SSP");
        }

        if (period.EndOrdinal is { } endOrdinal && endOrdinal == ordinal) {
            lines.Add("Zakończenie SSP");
        }

        // Zero, negative or null hours add no line; an unset description falls back to the fixed
        // label.
        if (otherActivityHours is { } hours && hours > 0) {
            string otherActivityLabel = string.IsNullOrWhiteSpace(otherActivityDescription)
                ? OtherActivityFallbackLabel
                : otherActivityDescription!.Trim();
            // Invariant culture keeps the numbers free of locale digits or grouping, e.g. "Inna
            // służba: 12h".
            lines.Add(string.Format(CultureInfo.InvariantCulture, "{0}: {1}h", otherActivityLabel, hours));
        }

        if (illnessDays is { } illness && illness > 0) {
            lines.Add(string.Format(CultureInfo.InvariantCulture, "Choroba: {0}d", illness));
        }

        if (vacationDays is { } vacation && vacation > 0) {
            lines.Add(string.Format(CultureInfo.InvariantCulture, "Urlop: {0}d", vacation));
        }

        return string.Join("\n", lines);
    }

    /// <summary>
    /// Folds an auto-comment into the remarks text: the auto-comment's "\n" line breaks
    /// become "; " and it is placed ahead of the trimmed remarks, separated by "; ".
    /// An empty auto-comment leaves the trimmed remarks alone.
    /// </summary>
    public static string MergeIntoRemarks(string autoComment, string? remarks) {
        // Turning line breaks into "; " keeps the merged remarks on one line: "Rozpoczęcie
        // SSP\nUrlop: 3d" with remarks " ok " gives "Rozpoczęcie SSP; Urlop: 3d; ok".
        string merged = autoComment.Replace("\n", "; ", StringComparison.Ordinal);
        string user = remarks?.Trim() ?? string.Empty;
        // An empty auto-comment returns only the trimmed remarks, so no leading "; " appears; null
        // remarks become an empty string.
        if (merged.Length == 0) {
            return user;
        }

        return user.Length == 0 ? merged : merged + "; " + user;
    }
}
