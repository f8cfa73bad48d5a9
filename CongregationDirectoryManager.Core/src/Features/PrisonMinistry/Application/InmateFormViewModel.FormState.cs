/*
 * Holds the editable state of one inmate form. The constructor builds the conductor choices,
 * copies any existing record into the bound fields, and then takes a snapshot of the result as the
 * baseline. The paired boolean properties act as radio groups over Gender, Status and State. Draft
 * rebuilds an Inmate from the current fields each time it is read. HasUnsavedChanges compares that
 * Draft with the baseline, and Commit hands it to the save delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Localization;
using JwPdfManagement.Documents.S21;
using GenderKind = JwPdfManagement.Documents.S21.Gender;
namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;
public sealed partial class InmateFormViewModel : PrisonFormViewModel
{
    readonly InmateFormContext _context;
    readonly Action<Inmate> _save;
    readonly Inmate _baseline;
    /// <summary>
    /// Backing field for SelectedConductor. The constructor sets it to an option before anything
    /// reads it.
    /// </summary>
    InmateConductorOption _selectedConductor;

    /// <summary>
    /// Defaults to Male for a new inmate. A loaded record may carry null, and then neither IsMale
    /// nor IsFemale reads true.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsMale), nameof(IsFemale))]
    public partial Gender? Gender { get; private set; } = GenderKind.Male;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsInterested), nameof(IsPublisher), nameof(IsBaptized))]
    public partial InmateStatus Status { get; private set; }

    /// <summary>
    /// ShowStateDate and StateDateLabel derive from State, so they are notified with the three
    /// radio flags.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(
        nameof(IsInFacility),
        nameof(IsReleased),
        nameof(IsTransferred),
        nameof(ShowStateDate),
        nameof(StateDateLabel))]
    public partial InmateState State { get; private set; }

    [ObservableProperty]
    DateTime? stateDate;

    [ObservableProperty]
    string lastName = "";

    [ObservableProperty]
    string firstName = "";

    [ObservableProperty]
    string ward = "";

    [ObservableProperty]
    string notes = "";

    public InmateFormViewModel(
        InmateFormContext context,
        Action<Inmate> save,
        Func<Task> cancel,
        Func<Task>? delete = null)
        : base(context.FacilityName, context.Initial?.DisplayName ?? Strings.PrisonInmateNewCrumb, cancel, delete)
    {
        ArgumentNullException.ThrowIfNull(save);
        _context = context;
        _save = save;

        // The first option has a null AssignmentId and stands for no conductor. It is the fallback
        // selection.
        var options = new List<InmateConductorOption>
        {
            new(null, Strings.PrisonInmateFormNoConductor),
        };
        // External conductors keep their display name with a localized suffix appended, so they
        // can be told apart in the list.
        options.AddRange(context.Conductors.Select(a => new InmateConductorOption(
            a.Id,
            a.IsExternal ? a.DisplayName + Strings.PrisonInmateFormConductorExternalSuffix : a.DisplayName)));
        ConductorOptions = options.AsReadOnly();
        SelectedConductor = ConductorOptions[0];

        if (context.Initial is { } initial)
        {
            LastName = initial.LastName;
            FirstName = initial.FirstName ?? "";
            Ward = initial.Ward ?? "";
            Notes = initial.Notes ?? "";
            Gender = initial.Gender;
            Status = initial.Status;
            State = initial.State;
            StateDate = initial.StateDate?.ToDateTime(TimeOnly.MinValue);
            // A null stored assignment id matches the no-conductor entry. An id that matches no
            // option also falls back to that entry.
            SelectedConductor = ConductorOptions.FirstOrDefault(c => c.AssignmentId == initial.StudyConductorAssignmentId)
                                ?? ConductorOptions[0];
        }

        // Must run after the fields are loaded. A baseline taken earlier would make a freshly
        // opened record report unsaved changes.
        _baseline = Draft;
    }

    public IReadOnlyList<InmateConductorOption> ConductorOptions { get; }

    public override string DeleteLabel => Strings.PrisonInmateDeleteConfirm;

    public InmateConductorOption SelectedConductor
    {
        get => _selectedConductor;
        set
        {
            // Null assignments are ignored, so the selection always stays on one of the options.
            if (value is not null)
                SetProperty(ref _selectedConductor, value);
        }
    }

    public bool IsMale
    {
        get => Gender == GenderKind.Male;
        // Only a true assignment acts. Clearing the flag is a no-op, and the value moves when
        // another option's setter receives true.
        set
        {
            if (value)
                Gender = GenderKind.Male;
        }
    }

    public bool IsFemale
    {
        get => Gender == GenderKind.Female;
        set
        {
            if (value)
                Gender = GenderKind.Female;
        }
    }

    public bool IsInterested
    {
        get => Status == InmateStatus.Interested;
        set
        {
            if (value)
                Status = InmateStatus.Interested;
        }
    }

    public bool IsPublisher
    {
        get => Status == InmateStatus.Publisher;
        set
        {
            if (value)
                Status = InmateStatus.Publisher;
        }
    }

    public bool IsBaptized
    {
        get => Status == InmateStatus.Baptized;
        set
        {
            if (value)
                Status = InmateStatus.Baptized;
        }
    }

    public bool IsInFacility
    {
        get => State == InmateState.InFacility;
        set
        {
            if (value)
                State = InmateState.InFacility;
        }
    }

    public bool IsReleased
    {
        get => State == InmateState.Released;
        set
        {
            if (value)
                State = InmateState.Released;
        }
    }

    public bool IsTransferred
    {
        get => State == InmateState.Transferred;
        set
        {
            if (value)
                State = InmateState.Transferred;
        }
    }

    /// <summary>
    /// Released and Transferred carry a date, while InFacility does not.
    /// </summary>
    public bool ShowStateDate => State != InmateState.InFacility;

    public string StateDateLabel => State == InmateState.Transferred
        ? Strings.PrisonInmateFormStateDateTransferred
        : Strings.PrisonInmateFormStateDateReleased;

    public override string SaveHint => TrimToNull(LastName) != null ? Strings.PrisonInmateSaveHintDate : Strings.PrisonInmateSaveHint;

    /// <summary>
    /// A last name is required, and a released or transferred inmate needs the date of it.
    /// </summary>
    public override bool CanSave => TrimToNull(LastName) != null && (!ShowStateDate || StateDate is not null);

    /// <summary>
    /// Reads a fresh Draft, so trimming makes whitespace-only edits compare equal to the baseline.
    /// </summary>
    public override bool HasUnsavedChanges => Draft != _baseline;

    /// <summary>
    /// A new inmate gets Id 0. LastName is only trimmed, while the optional texts become null when
    /// blank. StateDate stays in its field while InFacility is chosen but is left out here, so
    /// switching back to Released restores the earlier date.
    /// </summary>
    Inmate Draft => new(
        _context.Initial?.Id ?? 0,
        _context.FacilityId,
        LastName.Trim(),
        TrimToNull(FirstName),
        Gender,
        TrimToNull(Ward),
        Status,
        State,
        // Only Released / Transferred are dated; InFacility stores null StateDate.
        ShowStateDate
            ? StateDate is { } value ? DateOnly.FromDateTime(value) : null
            : null,
        StudyConductorAssignmentId: SelectedConductor?.AssignmentId,
        Notes: TrimToNull(Notes));

    /// <summary>
    /// Saves exactly what HasUnsavedChanges compared.
    /// </summary>
    protected override void Commit() => _save(Draft);

    /// <summary>
    /// LastName, State and StateDate feed CanSave and SaveHint, so each change re-signals the save
    /// state.
    /// </summary>
    partial void OnLastNameChanged(string value) => NotifySaveStateChanged();

    partial void OnStateChanged(InmateState value) => NotifySaveStateChanged();

    partial void OnStateDateChanged(DateTime? value) => NotifySaveStateChanged();
}
