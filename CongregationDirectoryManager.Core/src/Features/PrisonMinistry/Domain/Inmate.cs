using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

/// <summary>
/// One inmate's planning data.
/// </summary>
public sealed record Inmate(
    int Id,
    int FacilityId,
    string LastName,
    string FirstName,
    Gender? Gender,
    string Ward,
    InmateStatus Status,
    InmateState State,
    DateOnly? StateDate,
    int? StudyConductorAssignmentId,
    string Notes)
{
    /// <summary>The inmate's name in "Last First" display order.</summary>
    public string DisplayName => $"{LastName} {FirstName}".Trim();
}

/// <summary>
/// The per-status headcounts of inmates. Only active rows count.
/// </summary>
public sealed record InmateCounts(int Interested, int Publishers, int Baptized)
{
    /// <summary>The three counts summed.</summary>
    public int Total => Interested + Publishers + Baptized;

    /// <summary>Count the active inmates by status from a collection of rows.</summary>
    public static InmateCounts From(IEnumerable<Inmate> inmates)
    {
        // An empty collection yields all-zero counts.
        ArgumentNullException.ThrowIfNull(inmates);

        var interested = 0;
        var publishers = 0;
        var baptized = 0;
        foreach (var inmate in inmates)
        {
            // Rows in any state other than Active are skipped before the status is looked at,
            // whatever their status.
            if (inmate.State != InmateState.Active)
            {
                continue;
            }

            // Statuses other than the three listed fall through uncounted, so Total can be less
            // than the active row count.
            switch (inmate.Status)
            {
                case InmateStatus.Interested:
                    interested++;
                    break;
                case InmateStatus.Publisher:
                    publishers++;
                    break;
                case InmateStatus.Baptized:
                    baptized++;
                    break;
            }
        }

        return new InmateCounts(interested, publishers, baptized);
    }
}

/// <summary>
/// The traffic light for an expiry date. A null date is
/// <see cref="PermitState.None" />.
/// </summary>
public static class PermitStatus
{
    /// <summary>The expiry warning threshold, in days.</summary>
    public const int WarningDays = 30;

    /// <summary>The state of a date on a given day.</summary>
    public static PermitState Of(DateOnly? validUntil, DateOnly today)
    {
        if (!validUntil.HasValue)
        {
            return PermitState.None;
        }

        // Expiry is strictly before today, so a permit remains usable on its last valid day.
        if (validUntil.Value < today)
        {
            return PermitState.Expired;
        }

        // Day-number difference gives whole days: a permit valid until the 31st checked on the 1st
        // of that month is 30 days away and counts as Expiring; 31 days away is Valid. A date
        // equal to today is 0 and still Expiring, not Expired.
        return validUntil.Value.DayNumber - today.DayNumber <= WarningDays
            ? PermitState.Expiring
            : PermitState.Valid;
    }
}
