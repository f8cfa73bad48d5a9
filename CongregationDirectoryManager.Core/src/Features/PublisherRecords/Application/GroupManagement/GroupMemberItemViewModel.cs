using CongregationDirectoryManager.Core.Localization;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;

/// <summary>
/// View-model for a single member candidate row (available or selected side) in
/// the group editor's transfer list. Carries the display name plus an indicator
/// and a label for the publisher's <b>current congregational appointment</b>
/// (special pioneer, regular pioneer, field missionary, elder, or ministerial servant).
/// </summary>
public sealed class GroupMemberItemViewModel
{
    public GroupMemberItemViewModel(GroupMemberView view)
    {
        PublisherId = view.PublisherId;
        Key = view.Key;
        DisplayName = view.DisplayName;
        IsInactive = view.IsInactive;
        // Dot and text are derived from the same flags but by different rules: the dot shows only
        // the highest appointment, the text lists all of them.
        Dot = DotFor(view.Appointments);
        AppointmentText = TextFor(view.Appointments);
    }

    /// <summary>
    /// Only used to build the sentinel. PublisherId 0 and an empty Key mean this row matches no
    /// real publisher, so callers should test IsNonePlaceholder rather than compare ids.
    /// </summary>
    private GroupMemberItemViewModel(string displayName, bool isPlaceholder)
    {
        PublisherId = 0;
        Key = string.Empty;
        DisplayName = displayName;
        IsInactive = false;
        Dot = MemberAppointmentDot.None;
        AppointmentText = string.Empty;
        IsNonePlaceholder = isPlaceholder;
    }

    /// <summary>
    /// Sentinel row carrying the "none" text, with no publisher, no key and no
    /// appointment; <see cref="IsNonePlaceholder"/> is <c>true</c> on it.
    /// </summary>
    public static GroupMemberItemViewModel NonePlaceholder { get; } =
        new(Strings.NoneSentinel, isPlaceholder: true);

    public int PublisherId { get; }
    public string Key { get; }
    public string DisplayName { get; }
    public bool IsInactive { get; }
    public MemberAppointmentDot Dot { get; }

    /// <summary>
    /// Current-appointment label for the member row. Multiple active appointments
    /// are joined with commas.
    /// </summary>
    public string AppointmentText { get; }

    /// <summary>
    /// User-visible appointment line. Members with no active appointment show an em dash.
    /// </summary>
    public string AppointmentDisplay => string.IsNullOrEmpty(AppointmentText) ? "—" : AppointmentText;

    /// <summary>
    /// <c>true</c> on the <see cref="NonePlaceholder"/> sentinel instance.
    /// </summary>
    public bool IsNonePlaceholder { get; }

    /// <summary>
    /// False for members without appointments and for the placeholder row.
    /// </summary>
    public bool HasDot => Dot != MemberAppointmentDot.None;

    /// <summary>
    /// Picks one dot by precedence: Elder, then Servant, then any pioneer kind. A member flagged
    /// both Elder and RegularPioneer therefore shows only the Elder dot, while the text line still
    /// lists both.
    /// </summary>
    private static MemberAppointmentDot DotFor(AppointmentType a)
    {
        if (a.HasFlag(AppointmentType.Elder)) return MemberAppointmentDot.Elder;
        if (a.HasFlag(AppointmentType.MinisterialServant)) return MemberAppointmentDot.Servant;
        if (a.HasFlag(AppointmentType.SpecialPioneer) || a.HasFlag(AppointmentType.RegularPioneer) || a.HasFlag(AppointmentType.FieldMissionary))
            return MemberAppointmentDot.Pioneer;
        return MemberAppointmentDot.None;
    }

    /// <summary>
    /// Labels are added in a fixed order regardless of flag order, so Elder plus RegularPioneer
    /// always reads "elder label, regular pioneer label". With no matching flag the result is an
    /// empty string, which AppointmentDisplay turns into the em dash.
    /// </summary>
    private static string TextFor(AppointmentType a)
    {
        var parts = new List<string>();
        if (a.HasFlag(AppointmentType.Elder))
            parts.Add(Strings.AppointmentElder);
        if (a.HasFlag(AppointmentType.MinisterialServant))
            parts.Add(Strings.AppointmentMinisterialServant);
        if (a.HasFlag(AppointmentType.SpecialPioneer))
            parts.Add(Strings.AppointmentSpecialPioneer);
        if (a.HasFlag(AppointmentType.RegularPioneer))
            parts.Add(Strings.AppointmentRegularPioneer);
        if (a.HasFlag(AppointmentType.FieldMissionary))
            parts.Add(Strings.AppointmentFieldMissionaryShort);
        return string.Join(", ", parts);
    }
}
