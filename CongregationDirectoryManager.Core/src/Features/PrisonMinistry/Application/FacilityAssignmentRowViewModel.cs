/*
 * Builds the display values for one assignment row in a facility's publisher list. The constructor
 * stores the assignment and the caller's study count, and fixes the permit state and the day gap
 * to expiry once, from the permit date and the given today. Every other property is computed from
 * these on each read. Because state and gap are fixed at construction, a row built yesterday keeps
 * yesterday's state and must be rebuilt to reflect a new day.
 */
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using System.Globalization;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>Eine Zeile der Listenanteilnehmer; Besucherausweis- und Studienstandzahl
/// sind im VM berechnet, die Zelle bleibt Template.</summary>
public sealed class FacilityAssignmentRowViewModel
{
    private readonly int _daysToExpiry;

    public FacilityAssignmentRowViewModel(FacilityAssignment assignment, int studyCount, DateOnly today)
    {
        ArgumentNullException.ThrowIfNull(assignment);
        Assignment = assignment;
        StudyCount = studyCount;
        PermitState = PermitStatus.Of(assignment.PermitValidUntil, today);
        // Days from today to the permit's end date: positive before expiry, negative after, 0 when
        // there is no date (the lifted subtraction yields null, and ?? turns it into 0). Example:
        // valid until the 10th, today the 3rd, gives 7.
        _daysToExpiry = assignment.PermitValidUntil?.DayNumber - today.DayNumber ?? 0;
    }

    public FacilityAssignment Assignment { get; }

    public string DisplayName => Assignment.DisplayName;

    public bool IsCoordinator => Assignment.IsCoordinator;

    public bool IsExternal => Assignment.IsExternal;

    /// <summary>
    /// Externals show their home congregation, or a dash when it is null; members show a fixed
    /// label.
    /// </summary>
    public string SubLine => IsExternal
        ? string.Format(Strings.PrisonAssignmentExternalFormat, Assignment.HomeCongregation ?? "—")
        : Strings.PrisonAssignmentMember;

    /// <summary>
    /// A null or empty phone both fail the pattern and show a dash.
    /// </summary>
    public string PhoneText => Assignment.Phone is { Length: > 0 } phone
        ? PhoneNumberFormatting.Normalize(phone)
        : "—";

    public int StudyCount { get; }

    /// <summary>
    /// Zero (or any non-positive count) shows a dash instead of a number.
    /// </summary>
    public string StudyCountText => StudyCount > 0
        ? StudyCount.ToString(CultureInfo.CurrentCulture)
        : "—";

    public PermitState PermitState { get; }

    public bool IsPermitValid => PermitState == PermitState.Valid;
    public bool IsPermitExpiring => PermitState == PermitState.Expiring;
    public bool IsPermitExpired => PermitState == PermitState.Expired;
    public bool IsPermitNone => PermitState == PermitState.None;

    public AppIcon PermitIcon => PermitState switch
    {
        PermitState.Valid => AppIcon.CheckmarkCircle,
        PermitState.Expiring => AppIcon.ClockAlarm,
        PermitState.Expired => AppIcon.DismissCircle,
        _ => AppIcon.Circle,
    };

    /// <summary>
    /// The date is always printed as dd.MM.yyyy with the invariant culture, whatever the UI
    /// culture; only an expired permit switches to the "expired" wording.
    /// </summary>
    public string PermitLabel => Assignment.PermitValidUntil is { } d
        ? string.Format(
            PermitState == PermitState.Expired ? Strings.PrisonPermitExpiredFormat : Strings.PrisonPermitUntilFormat,
            d.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture))
        : Strings.PrisonPermitNone;

    /// <summary>
    /// The expired tooltip negates the gap so the day count reads positive: a permit that ended two
    /// days ago has a gap of −2 and shows 2.
    /// </summary>
    public string PermitTooltip => PermitState switch
    {
        PermitState.Valid => Strings.PrisonPermitValidTooltip,
        PermitState.Expiring => string.Format(Strings.PrisonPermitExpiringTooltipFormat, _daysToExpiry),
        PermitState.Expired => string.Format(Strings.PrisonPermitExpiredTooltipFormat, -_daysToExpiry),
        _ => Strings.PrisonPermitNoneTooltip,
    };
}
