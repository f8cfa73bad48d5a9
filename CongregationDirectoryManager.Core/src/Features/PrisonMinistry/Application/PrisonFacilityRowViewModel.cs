/*
 * Builds one facility's tile and detail sheet from the facility, its assignments, its inmates and
 * a reference date. The constructor does all list work once: inmate counts, one assignment row per
 * assignment with its study count, the number of permit alerts, the coordinator, and inmate rows
 * with their study conductor's name. All remaining properties are strings and flags formatted from
 * that stored state on each read. Missing values fall back to dashes or localized "none" texts, so
 * the view never shows empty gaps.
 */
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>Anstaltskacheln: Name, Adresse, Koordinator, Listenanteilnehmer und Verlaufsstandzahlen.</summary>
public sealed class PrisonFacilityRowViewModel
{
    public PrisonFacilityRowViewModel(
        PrisonFacility facility,
        IReadOnlyList<FacilityAssignment> assignments,
        IReadOnlyList<Inmate> inmates,
        DateOnly today)
    {
        ArgumentNullException.ThrowIfNull(facility);
        ArgumentNullException.ThrowIfNull(assignments);
        ArgumentNullException.ThrowIfNull(inmates);

        Facility = facility;
        Counts = InmateCounts.From(inmates);

        // Each row's study count comes from StudyCount, which scans the full inmate list once per
        // assignment.
        Assignments = assignments
            .Select(a => new FacilityAssignmentRowViewModel(a, StudyCount(a, inmates), today))
            .ToList();

        // Only expiring and expired permits count; valid ones and assignments without a permit add
        // nothing.
        PermitAlerts = Assignments.Count(a => a.IsPermitExpiring || a.IsPermitExpired);
        // The first assignment flagged as coordinator in list order wins; null when none is
        // flagged.
        Coordinator = assignments.FirstOrDefault(a => a.IsCoordinator);

        // Maps assignment Id to display name for the conductor lookup; ToDictionary throws if two
        // assignments share an Id.
        var conductorNames = assignments.ToDictionary(a => a.Id, a => a.DisplayName);
        // The conductor name is null when the inmate has no conductor Id or when that Id is not
        // among these assignments.
        InmateRows = inmates
            .Select(i => new InmateRowViewModel(
                i,
                i.StudyConductorAssignmentId is { } id && conductorNames.GetValueOrDefault(id) is { } name ? name : null))
            .ToList();
    }

    /// <summary>Verlaufsstände (Zeilen der Gefangenen-Tabelle).</summary>
    public IReadOnlyList<InmateRowViewModel> InmateRows { get; }

    public string InmatesTabHeader =>
        string.Format(Strings.PrisonFacilityTabInmatesFormat, Counts.Total);

    public PrisonFacility Facility { get; }

    public int Id => Facility.Id;

    public string Name => Facility.Name;

    public InmateCounts Counts { get; }

    public IReadOnlyList<FacilityAssignmentRowViewModel> Assignments { get; }

    public FacilityAssignment? Coordinator { get; }

    /// <summary>Listenanteilnehmer mit ablaufendem oder abgelaufenem Besucherausweis.</summary>
    public int PermitAlerts { get; }

    public bool HasPermitAlerts => PermitAlerts > 0;

    /// <summary>
    /// A null city shows as a dash; the count is the number of assignment rows.
    /// </summary>
    public string ListSubLine =>
        string.Format(Strings.PrisonFacilityListSubFormat, Facility.City ?? "—", Assignments.Count);

    public string InterestedChip =>
        string.Format(Strings.PrisonInterestedShortFormat, Counts.Interested);

    public string PublishersChip =>
        string.Format(Strings.PrisonPublishersShortFormat, Counts.Publishers);

    public string BaptizedChip =>
        string.Format(Strings.PrisonBaptizedShortFormat, Counts.Baptized);

    public string InterestedTooltip =>
        string.Format(Strings.PrisonInterestedCountFormat, Counts.Interested);

    public string PublishersTooltip =>
        string.Format(Strings.PrisonPublishersCountFormat, Counts.Publishers);

    public string BaptizedTooltip =>
        string.Format(Strings.PrisonBaptizedCountFormat, Counts.Baptized);

    public string PermitAlertText =>
        string.Format(Strings.PrisonPermitAlertFormat, PermitAlerts);

    /// <summary>
    /// Blank parts drop out at both levels. Example: street "Hauptstr. 1", no postal code, city
    /// "Köln" gives "Köln" inside, then "Hauptstr. 1, Köln"; with all three blank the result is "".
    /// </summary>
    public string AddressText => JoinNonEmpty(", ",
        Facility.Street, JoinNonEmpty(" ", Facility.PostalCode, Facility.City));

    /// <summary>Adresse für die Infozeile; ohne Adresse ein Platzhalter, sonst reißt die
    /// Ergebniszeile bei "Adresse:  ·"-artigen Leerstellen.</summary>
    public string AddressValue => AddressText.Length > 0 ? AddressText : "—";

    /// <summary>Koordinator für die Infozeile; ohne Koordinator ein Platzhalter.</summary>
    public string CoordinatorValue => Coordinator?.DisplayName ?? "—";

    /// <summary>Einzeilige Zusammenfassung unter dem Kopf: „Adresse · Koordinator".</summary>
    public string SummaryLine =>
        string.Join(" · ",
            AddressText.Length > 0 ? AddressText : Strings.PrisonFacilityNoAddress,
            Coordinator is null
                ? Strings.PrisonFacilityNoCoordinator
                : string.Format(Strings.PrisonFacilityCoordinatorFormat, Coordinator.DisplayName));

    /// <summary>
    /// Without a phone the office part is skipped, and without a director name the director part is
    /// skipped; a blank title leaves just the name. With both parts missing the line is "", which
    /// HasContactLine reports as false.
    /// </summary>
    public string ContactLine => JoinNonEmpty(" · ",
        Facility.Phone is { } phone ? string.Format(Strings.PrisonFacilityOfficeFormat, phone) : null,
        Facility.Director.Name is { } directorName ? JoinNonEmpty(": ", Facility.Director.Title, directorName) : null);

    public bool HasContactLine => ContactLine.Length > 0;

    public string NotesText => Facility.Notes ?? Strings.PrisonFacilityNoNotes;

    /// <summary>
    /// Only null counts as no notes, so an empty notes string still counts as present.
    /// </summary>
    public bool HasNotes => Facility.Notes is not null;

    public bool HasAssignments => Assignments.Count > 0;

    public string PublishersTabHeader =>
        string.Format(Strings.PrisonFacilityTabPublishersFormat, Assignments.Count);

    /// <summary>
    /// Counts only inmates currently in study whose conductor is this assignment; other states are
    /// ignored.
    /// </summary>
    private static int StudyCount(FacilityAssignment assignment, IReadOnlyList<Inmate> inmates) =>
        inmates.Count(i => i.State == InmateState.InStudy && i.StudyConductorAssignmentId == assignment.Id);

    /// <summary>
    /// Null, empty and whitespace-only parts are removed before joining, so separators never double
    /// up or dangle.
    /// </summary>
    private static string JoinNonEmpty(string separator, params string?[] parts) =>
        string.Join(separator, parts.Where(p => !string.IsNullOrWhiteSpace(p)));
}
