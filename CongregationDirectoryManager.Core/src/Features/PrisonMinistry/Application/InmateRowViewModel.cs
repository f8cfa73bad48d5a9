/*
 * Wraps one Inmate and an already resolved conductor name as display text for a list row. A dash
 * fills in wherever a value is absent. The static StatusName and StateName map the enums to
 * localized labels and throw for values outside the defined members.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Localization;
using JwPdfManagement.Documents.S21;
namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;
/// <summary>
/// Looking up conductorName is left to the caller. Passing null shows a dash.
/// </summary>
public sealed class InmateRowViewModel(Inmate inmate, string? conductorName)
{
    public Inmate Inmate { get; } = inmate;

    public string DisplayName => Inmate.DisplayName;

    public string GenderText => Inmate.Gender switch
    {
        Gender.Male => Strings.PrisonGenderMaleShort,
        Gender.Female => Strings.PrisonGenderFemaleShort,
        _ => "—",
    };

    public string WardText => Inmate.Ward ?? "—";

    public string StatusLabel => StatusName(Inmate.Status);

    public bool IsInterested => Inmate.Status == InmateStatus.Interested;

    public bool IsPublisher => Inmate.Status == InmateStatus.Publisher;

    public bool IsBaptized => Inmate.Status == InmateStatus.Baptized;

    public string ConductorText => conductorName ?? "—";

    /// <summary>
    /// True for both Released and Transferred.
    /// </summary>
    public bool IsOut => Inmate.State != InmateState.InFacility;

    /// <summary>
    /// An InFacility inmate shows the plain label. Otherwise the state name is followed by the date
    /// as dd.MM.yyyy, and the invariant culture keeps the dots whatever the UI culture. Without a
    /// date, only the name is shown.
    /// </summary>
    public string StateText => Inmate.State == InmateState.InFacility
        ? Strings.PrisonStateInFacility
        : Inmate.StateDate is { } date
            ? StateName(Inmate.State) + " " + date.ToString("dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture)
            : StateName(Inmate.State);

    public string NotesText => Inmate.Notes ?? "—";

    /// <summary>
    /// Only null counts as no notes, so an empty string would still report true.
    /// </summary>
    public bool HasNotes => Inmate.Notes is not null;
    /// <summary>
    /// Throws ArgumentOutOfRangeException for any value outside the three members, for example an
    /// integer cast to InmateStatus.
    /// </summary>
    public static string StatusName(InmateStatus status) => status switch
    {
        InmateStatus.Interested => Strings.PrisonStatusInterested,
        InmateStatus.Publisher => Strings.PrisonStatusPublisher,
        InmateStatus.Baptized => Strings.PrisonStatusBaptized,
        _ => throw new ArgumentOutOfRangeException(nameof(status), status, null),
    };

    public static string StateName(InmateState state) => state switch
    {
        InmateState.InFacility => Strings.PrisonStateInFacility,
        InmateState.Released => Strings.PrisonStateReleased,
        InmateState.Transferred => Strings.PrisonStateTransferred,
        _ => throw new ArgumentOutOfRangeException(nameof(state), state, null),
    };
}
