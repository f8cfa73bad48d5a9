using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Application;

/// <summary>
/// View-model for one outreach period (I or II) of an outsider row — everything the user edits:
/// responsible elder, result, contact date, additional info, deadline — plus the derived status shown in
/// the table (done / pending / overdue / failed), the right-hand pill, and the deadline inline editor's
/// state. Edits are committed back to the parent row.
/// </summary>
public sealed partial class OutsiderPeriodViewModel : ObservableObject
{
    /// <summary>
    /// Edits are pushed to this row through CommitPeriod, so every change reaches storage through
    /// the owner.
    /// </summary>
    private readonly OutsiderRowViewModel _owner;
    /// <summary>
    /// Starts true so the property assignments in the constructor neither commit nor mark the
    /// deadline as manual. It is cleared only after all fields are loaded.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Set only while a change hook makes a second edit, so the outer hook's single commit carries
    /// both edits.
    /// </summary>
    private bool _suppressCommit;

    public OutsiderPeriodViewModel(OutsiderPeriod period, OutsiderRowViewModel owner, int periodNumber)
    {
        ArgumentNullException.ThrowIfNull(period);
        ArgumentNullException.ThrowIfNull(owner);
        _owner = owner;
        // Any number other than 2 is treated as the first period by IsSecond, Title and
        // PillPrefix.
        Period = periodNumber;

        Responsible = owner.ResolveElder(period.ResponsibleElderPublisherId);
        Result = ContactResultMapping.FromFlag(period.ContactSucceeded);
        ContactDate = ToDateTime(period.ContactDate);
        AdditionalInfo = period.AdditionalInfo;
        Deadline = ToDateTime(period.Deadline);
        DeadlineManual = period.DeadlineIsManual;
        // From here on, every edit to a persisted field commits through its change hook.
        _loading = false;
    }

    /// <summary>1 for the first period of a service year, 2 for the second.</summary>
    public int Period { get; }

    public bool IsSecond => Period == ContactWindow.Period2;

    /// <summary>The localized period title.</summary>
    public string Title => IsSecond ? Strings.OutsidersPeriod2 : Strings.OutsidersPeriod1;

    /// <summary>The elder combo's options — the owner row's list.</summary>
    public ObservableCollection<ElderOption> Elders => _owner.Elders;

    /// <summary>The elder who'll contact this outsider in this period.</summary>
    [ObservableProperty]
    public partial ElderOption? Responsible { get; set; }

    /// <summary>The contact result (not attempted / succeeded / failed); drives the status.</summary>
    [ObservableProperty]
    public partial ContactResult Result { get; set; }

    /// <summary>When contact happened; cleared when the result goes back to not attempted.</summary>
    [ObservableProperty]
    public partial DateTime? ContactDate { get; set; }

    /// <summary>Free-text note about who was contacted / the outcome.</summary>
    [ObservableProperty]
    public partial string? AdditionalInfo { get; set; }

    /// <summary>The deadline date — the global one, or a personal one once edited.</summary>
    [ObservableProperty]
    public partial DateTime? Deadline { get; set; }

    /// <summary>True when the deadline is personal ("Reset" restores global).</summary>
    [ObservableProperty]
    public partial bool DeadlineManual { get; private set; }

    /// <summary>True while the deadline date picker is shown for editing.</summary>
    [ObservableProperty]
    public partial bool IsEditingDeadline { get; set; }

    // ---- Result radio group ----

    public bool ResultIsNotAttempted
    {
        get => Result == ContactResult.NotAttempted;
        set
        {
            // A radio button that is unchecked sends false, which is ignored. Only the newly
            // checked button changes Result, so unchecking never resets it.
            if (value)
                Result = ContactResult.NotAttempted;
        }
    }

    public bool ResultIsSucceeded
    {
        get => Result == ContactResult.Succeeded;
        set
        {
            if (value)
                Result = ContactResult.Succeeded;
        }
    }

    public bool ResultIsFailed
    {
        get => Result == ContactResult.Failed;
        set
        {
            if (value)
                Result = ContactResult.Failed;
        }
    }

    /// <summary>
    /// Radio group states, status flags and text that depend on Result are not generated
    /// notifications, so Refresh raises them.
    /// </summary>
    public bool HasResult => Result != ContactResult.NotAttempted;

    // ---- Derived (status, pill and deadline display) ----

    public OutsiderPeriodStatus Status =>
        Result switch
        {
            ContactResult.Succeeded => OutsiderPeriodStatus.Done,
            ContactResult.Failed => OutsiderPeriodStatus.Failed,
            _ => IsPastDeadline ? OutsiderPeriodStatus.Overdue : OutsiderPeriodStatus.Pending,
        };

    /// <summary>
    /// These follow the Result switch: Succeeded or Failed wins over any deadline, and Overdue or
    /// Pending is decided only when nothing was attempted.
    /// </summary>
    public bool IsDone => Status == OutsiderPeriodStatus.Done;
    public bool IsFailed => Status == OutsiderPeriodStatus.Failed;
    public bool IsOverdue => Status == OutsiderPeriodStatus.Overdue;
    public bool IsPending => Status == OutsiderPeriodStatus.Pending;

    /// <summary>The status glyph shown at the start of the status cell.</summary>
    public AppIcon StatusIcon =>
        Status switch
        {
            OutsiderPeriodStatus.Done => AppIcon.CheckmarkCircle,
            OutsiderPeriodStatus.Failed => AppIcon.DismissCircle,
            OutsiderPeriodStatus.Overdue => AppIcon.ClockAlarm,
            _ => AppIcon.Circle,
        };

    /// <summary>The status text shown in the cell, with the contact date or the deadline.</summary>
    public string StatusLabel =>
        Status switch
        {
            OutsiderPeriodStatus.Done => ContactDate is { } d
                ? string.Format(Strings.OutsidersStatusContactedFormat, Fmt(d))
                : Strings.OutsidersStatusContacted,
            OutsiderPeriodStatus.Failed => ContactDate is { } fd
                ? string.Format(Strings.OutsidersStatusFailedFormat, Fmt(fd))
                : Strings.OutsidersStatusFailed,
            OutsiderPeriodStatus.Overdue => string.Format(Strings.OutsidersStatusOverdueFormat, DeadlineText),
            _ => string.Format(Strings.OutsidersStatusPendingFormat, DeadlineText),
        };

    /// <summary>The right-hand pill's label: "I" or "II".</summary>
    public string PillPrefix => IsSecond ? "II" : "I";

    /// <summary>The right-hand pill's date: the contact date when done/failed, otherwise the deadline; "" if none.</summary>
    public string PillDate
    {
        get
        {
            var status = Status;
            DateTime? d = status is OutsiderPeriodStatus.Done or OutsiderPeriodStatus.Failed
                ? ContactDate
                : Deadline;
            // The pill shows day and month only, for example 15.03. Without a date it is an empty
            // string rather than a dash.
            return d is { } dt ? dt.ToString("dd.MM") : "";
        }
    }

    /// <summary>The pill tooltip: title, status, manual-deadline suffix and the responsible elder.</summary>
    public string PillTooltip =>
        string.Format(
            Strings.OutsidersPillTooltipFormat,
            Title,
            StatusLabel,
            DeadlineManual ? Strings.OutsidersManualDeadlineSuffix : "",
            Responsible is { PublisherId: > 0 } r ? r.DisplayName : Strings.OutsidersResponsibleUnassigned
        );

    /// <summary>The formatted deadline, or "—" when there is none.</summary>
    public string DeadlineText => Deadline is { } d ? Fmt(d) : "—";

    /// <summary>The deadline cell's second line, shared or personal.</summary>
    public string DeadlineMetaText =>
        string.Format(
            DeadlineManual ? Strings.OutsidersDeadlineMetaManualFormat : Strings.OutsidersDeadlineMetaSharedFormat,
            DeadlineText
        );

    /// <summary>The deadline cell's tooltip, shared or personal.</summary>
    public string DeadlineTooltip =>
        DeadlineManual ? Strings.OutsidersTableDeadlineTooltipManual : Strings.OutsidersTableDeadlineTooltipShared;

    /// <summary>True once the deadline, if any, has passed.</summary>
    private bool IsPastDeadline => Deadline is { } d && DateOnly.FromDateTime(d) < _owner.Today();

    // ---- Commands ----

    /// <summary>"Use the other period's responsible elder" — copies it, or resolves a default when it has none.</summary>
    [RelayCommand]
    private void CopyResponsibleFromOther()
    {
        // Falls back to the default elder from ResolveElder(null) when the other period has none.
        // A null assignment would skip the commit in OnResponsibleChanged.
        var other = _owner.PeriodOf(IsSecond ? ContactWindow.Period1 : ContactWindow.Period2);
        Responsible = other.Responsible ?? _owner.ResolveElder(null);
    }

    [RelayCommand]
    private void BeginEditDeadline() => IsEditingDeadline = true;

    [RelayCommand]
    private void EndEditDeadline() => IsEditingDeadline = false;

    /// <summary>Restores the shared global deadline and clears the manual flag ("Reset").</summary>
    [RelayCommand]
    private void ResetDeadline()
    {
        // Loading mode stops OnDeadlineChanged from committing early and from setting the manual
        // flag while the global date is written. The manual flag is then cleared and a single
        // commit follows.
        _loading = true;
        Deadline = _owner.GlobalDeadlineFor(Period);
        DeadlineManual = false;
        _loading = false;
        // Closing the editor first makes the later commit and refresh reflect the finished reset.
        IsEditingDeadline = false;
        Commit();
        Refresh();
    }

    private void Commit()
    {
        // Skipped during loading or a suppressed nested edit, so each user action commits once.
        if (_loading || _suppressCommit)
            return;
        _owner.CommitPeriod(ToDomain());
    }

    internal OutsiderPeriod ToDomain() =>
        new(
            OutsiderId: _owner.PersonId,
            ServiceYear: _owner.ServiceYear,
            Period: Period,
            ResponsibleElderPublisherId: Responsible is { PublisherId: > 0 } r ? r.PublisherId : null,
            ResponsibleElderName: Responsible is { PublisherId: > 0 } first ? first.DisplayName : null,
            ContactSucceeded: ContactResultMapping.ToFlag(Result),
            ContactDate: ToDateOnly(ContactDate),
            AdditionalInfo: AdditionalInfo,
            Deadline: ToDateOnly(Deadline),
            DeadlineIsManual: DeadlineManual
        );

    /// <summary>Raises the derived-value change notifications after the underlying edits.</summary>
    internal void Refresh()
    {
        OnPropertyChanged(nameof(ResultIsNotAttempted));
        OnPropertyChanged(nameof(ResultIsSucceeded));
        OnPropertyChanged(nameof(ResultIsFailed));
        OnPropertyChanged(nameof(HasResult));
        OnPropertyChanged(nameof(Status));
        OnPropertyChanged(nameof(IsDone));
        OnPropertyChanged(nameof(IsFailed));
        OnPropertyChanged(nameof(IsOverdue));
        OnPropertyChanged(nameof(IsPending));
        OnPropertyChanged(nameof(StatusIcon));
        OnPropertyChanged(nameof(StatusLabel));
        OnPropertyChanged(nameof(PillDate));
        OnPropertyChanged(nameof(PillTooltip));
        OnPropertyChanged(nameof(DeadlineText));
        OnPropertyChanged(nameof(DeadlineMetaText));
        OnPropertyChanged(nameof(DeadlineTooltip));
    }

    private static string Fmt(DateTime d) => d.ToString("dd.MM.yyyy");

    /// <summary>
    /// Dates come in at midnight, and ToDateOnly drops the time again, so a round trip keeps the
    /// day.
    /// </summary>
    private static DateTime? ToDateTime(DateOnly? d) =>
        d is { } value ? value.ToDateTime(TimeOnly.MinValue) : (DateTime?)null;

    private static DateOnly? ToDateOnly(DateTime? dt) => dt is { } value ? DateOnly.FromDateTime(value) : null;

    partial void OnResponsibleChanged(ElderOption? value)
    {
        // Clearing the combo to null is neither committed nor reflected in the tooltip.
        if (value is null)
            return;
        Commit();
        OnPropertyChanged(nameof(PillTooltip));
    }

    partial void OnResultChanged(ContactResult value)
    {
        // Going back to not attempted also clears the contact date. The nested commit is
        // suppressed so that the commit below saves the result and the cleared date together.
        if (value == ContactResult.NotAttempted && ContactDate is not null)
        {
            _suppressCommit = true; // the commit below persists both changes at once
            ContactDate = null;
            _suppressCommit = false;
        }
        Commit();
        Refresh();
    }

    partial void OnContactDateChanged(DateTime? value)
    {
        Commit();
        Refresh();
    }

    partial void OnAdditionalInfoChanged(string? value) => Commit();

    partial void OnDeadlineChanged(DateTime? value)
    {
        // The deadline becomes personal only when the user changes it in the inline editor. Loads,
        // resets and other programmatic changes keep the current flag.
        if (!_loading && IsEditingDeadline)
            DeadlineManual = true;
        Commit();
        Refresh();
    }
}
