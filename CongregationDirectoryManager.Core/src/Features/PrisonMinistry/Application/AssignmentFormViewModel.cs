/*
 * Backs the form that assigns a person to a prison facility or edits an existing assignment, plus
 * a read-only row for the external-publishers list. The constructor builds both person option
 * lists from the context, loads any existing assignment and then snapshots the form's state. After
 * that, the source switch and the pickers drive which controls show and whether saving is allowed.
 * Commit packs the choices into one AssignmentFormResult for the save callback. Unsaved changes
 * are found by comparing a fresh snapshot against the one taken at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>
/// A value for the person dropdowns: a congregation or external publisher, the "choose" placeholder,
/// or the new-person entry.
/// </summary>
public sealed record AssignmentPersonOption(int? Id, string Label, bool IsNew = false);

/// <summary>
/// The facility's assign/edit form. A person is either a publisher from the congregation
/// directory or an external one already in the database; a brand-new external publisher can also
/// be created here and assigned in the same step.
/// </summary>
public sealed partial class AssignmentFormViewModel : PrisonFormViewModel
{
    /// <summary>
    /// A null value puts the form in add mode; a non-null one means an existing assignment is being
    /// edited, where the person can't change.
    /// </summary>
    private readonly FacilityAssignment? _initial;
    private readonly Action<AssignmentFormResult> _save;
    /// <summary>
    /// Taken as the constructor's last step, so HasUnsavedChanges starts out false.
    /// </summary>
    private readonly FormState _baseline;

    private bool _fromExternal;
    private AssignmentPersonOption? _selectedCongregation;
    private AssignmentPersonOption? _selectedExternal;

    public AssignmentFormViewModel(AssignmentFormContext context,
        Action<AssignmentFormResult> save,
        Func<Task> cancel)
        : base(context.FacilityName, context.Initial?.DisplayName ?? Strings.PrisonAssignPublisher, cancel)
    {
        ArgumentNullException.ThrowIfNull(save);
        _initial = context.Initial;
        _save = save;
        // The placeholder comes first and has a null Id, so CanSave stays false until a real
        // publisher is picked.
        CongregationOptions = new ChangeTrackingList<AssignmentPersonOption>([
            new AssignmentPersonOption(null, Strings.PrisonAssignFormChoose),
            .. context.CongregationPublishers
                .Select(p => new AssignmentPersonOption(p.PublisherId, p.DisplayName))]);
        // Both the placeholder and the trailing new-person entry have a null Id, and only IsNew
        // tells them apart. A publisher with a home congregation shows as "Name · Congregation".
        ExternalOptions = new ChangeTrackingList<AssignmentPersonOption>([
            new AssignmentPersonOption(null, Strings.PrisonAssignFormChoose),
            .. context.ExternalPublishers.Select(p => new AssignmentPersonOption(p.Id,
                p.HomeCongregation is null ? p.DisplayName : $"{p.DisplayName} · {p.HomeCongregation}")),
            new AssignmentPersonOption(null, Strings.PrisonAssignFormNewExternal, IsNew: true)]);

        SelectedCongregation = CongregationOptions[0];
        SelectedExternal = ExternalOptions[0];
        var coordinator = context.CurrentCoordinatorName;
        CoordinatorHint = coordinator is null
            ? Strings.PrisonAssignFormCoordinatorNew
            : string.Format(Strings.PrisonAssignFormCoordinatorMoveFormat, coordinator);

        // When editing, only the source flag, permit date and coordinator flag are loaded. The
        // pickers stay on the placeholder because the person is fixed.
        if (_initial is not null)
        {
            _fromExternal = _initial.IsExternal;
            // The stored DateOnly becomes a DateTime at midnight; PermitDate turns it back into a
            // date.
            PermitValidUntil = _initial.PermitValidUntil?.ToDateTime(TimeOnly.MinValue);
            IsCoordinator = _initial.IsCoordinator;
        }
        // Must follow the loading above, or a loaded assignment would count as unsaved at once.
        _baseline = State;
    }

    public IReadOnlyList<AssignmentPersonOption> CongregationOptions { get; }
    public IReadOnlyList<AssignmentPersonOption> ExternalOptions { get; }
    public string CoordinatorHint { get; }

    public bool IsAdding => _initial is null;
    public bool IsEditing => _initial is not null;
    public string EditedPersonName => _initial?.DisplayName ?? string.Empty;

    public bool IsCongregationSource
    {
        get => !_fromExternal;
        // Assigning false is ignored, so only the property being set to true switches the source.
        // Otherwise two bindings for the same choice could undo each other.
        set { if (value) SetSource(false); }
    }

    public bool IsExternalSource
    {
        get => _fromExternal;
        set { if (value) SetSource(true); }
    }

    public bool ShowCongregationPicker => IsAdding && !_fromExternal;
    public bool ShowExternalPicker => IsAdding && _fromExternal;
    public bool ShowNewExternalForm => CreatingNew;

    /// <summary>Only a publisher already in the directory can stand as coordinator, so the checkbox
    /// applies to the congregation source; adding an external assignment offers no coordinator.</summary>
    public bool ShowCoordinator => !_fromExternal;

    public AssignmentPersonOption? SelectedCongregation
    {
        get => _selectedCongregation;
        // Null is ignored. Save state is re-notified only when SetProperty reports an actual
        // change.
        set { if (value is not null && SetProperty(ref _selectedCongregation, value)) NotifySaveStateChanged(); }
    }

    public AssignmentPersonOption? SelectedExternal
    {
        get => _selectedExternal;
        set
        {
            if (value is null || !SetProperty(ref _selectedExternal, value)) return;
            // Choosing or leaving the new-person entry toggles the new-publisher fields.
            OnPropertyChanged(nameof(ShowNewExternalForm));
            NotifySaveStateChanged();
        }
    }

    /// <summary>
    /// Only true in add mode, with the external source, while the new-person entry is selected.
    /// </summary>
    private bool CreatingNew => IsAdding && _fromExternal && SelectedExternal is { IsNew: true };

    [ObservableProperty] private string _newLastName = string.Empty;
    [ObservableProperty] private string _newFirstName = string.Empty;
    [ObservableProperty] private string _newCongregation = string.Empty;
    [ObservableProperty] private string _newPhone = string.Empty;
    [ObservableProperty] private string _newEmail = string.Empty;

    [ObservableProperty] private DateTime? _permitValidUntil;
    [ObservableProperty] private bool _isCoordinator;

    public override bool CanSave
    {
        get
        {
            // The checks fall through in order: editing, congregation pick, existing external
            // pick, then new external names.
            if (IsEditing) return true;
            if (!_fromExternal) return SelectedCongregation?.Id is int;
            if (!CreatingNew) return SelectedExternal?.Id is int;
            // A new external publisher needs both a last and a first name; the phone, email and
            // congregation fields are optional here.
            return TrimToNull(NewLastName) is not null && TrimToNull(NewFirstName) is not null;
        }
    }

    public override string SaveHint => Strings.PrisonAssignSaveHint;

    /// <summary>
    /// FormState and AssignmentPersonOption are records, so the comparison is by value. Setting
    /// every field back to its loaded value makes this false again.
    /// </summary>
    public override bool HasUnsavedChanges => State != _baseline;

    /// <summary>
    /// Drops the time of day, so a picker's time component never counts as a change.
    /// </summary>
    private DateOnly? PermitDate => PermitValidUntil is { } d ? DateOnly.FromDateTime(d) : null;

    private FormState State => new(_fromExternal, SelectedCongregation, SelectedExternal,
        NewLastName, NewFirstName, NewCongregation, NewPhone, NewEmail, PermitDate, IsCoordinator);

    protected override void Commit()
    {
        // The coordinator flag may still be set from the congregation source. It is forced false
        // for the external source.
        var coordinator = !_fromExternal && IsCoordinator;
        if (IsEditing)
        {
            // Editing sends no person fields, only the permit date and the coordinator flag.
            _save(new AssignmentFormResult(null, null, null, PermitDate, coordinator));
            return;
        }

        // A new publisher gets Id 0. Its names are trimmed, and the optional fields go through
        // TrimToNull.
        var newExternal = CreatingNew
            ? new ExternalPublisher(0, NewLastName.Trim(), NewFirstName.Trim(),
                TrimToNull(NewCongregation), TrimToNull(NewPhone), TrimToNull(NewEmail), null)
            : null;
        // At most one person slot is filled: a congregation Id, an existing external Id or a new
        // publisher. Which one depends on the source and on whether a new person is being created.
        _save(new AssignmentFormResult(
            _fromExternal ? null : SelectedCongregation?.Id,
            _fromExternal && newExternal is null ? SelectedExternal?.Id : null,
            newExternal,
            PermitDate,
            coordinator));
    }

    private void SetSource(bool fromExternal)
    {
        // Re-selecting the current source raises no notifications.
        if (_fromExternal == fromExternal) return;
        _fromExternal = fromExternal;
        OnPropertyChanged(nameof(IsCongregationSource));
        OnPropertyChanged(nameof(IsExternalSource));
        OnPropertyChanged(nameof(ShowCongregationPicker));
        OnPropertyChanged(nameof(ShowExternalPicker));
        OnPropertyChanged(nameof(ShowNewExternalForm));
        OnPropertyChanged(nameof(ShowCoordinator));
        NotifySaveStateChanged();
    }

    /// <summary>
    /// Only the two name fields affect CanSave, so only they re-notify save state.
    /// </summary>
    partial void OnNewLastNameChanged(string value) => NotifySaveStateChanged();

    partial void OnNewFirstNameChanged(string value) => NotifySaveStateChanged();

    /// <summary>
    /// Holds everything the user can change, so two snapshots can be compared for unsaved edits.
    /// </summary>
    private sealed record FormState(bool IsExternal, AssignmentPersonOption? Congregation,
        AssignmentPersonOption? External, string NewLastName, string NewFirstName,
        string NewCongregation, string NewPhone, string NewEmail, DateOnly? Permit, bool IsCoordinator);
}

/// <summary>One row on the external-publishers screen, with its facility assignments resolved.</summary>
public sealed class ExternalPublisherRowViewModel
{
    private readonly IReadOnlyList<string> _facilityNames;

    public ExternalPublisherRowViewModel(ExternalPublisher person, IReadOnlyList<string> facilityNames)
    {
        // Keeps the given list itself; the facility text and IsAssigned reflect its contents
        // whenever they are read.
        _facilityNames = facilityNames;
        Person = person;
    }

    public ExternalPublisher Person { get; }
    public string DisplayName => Person.DisplayName;
    /// <summary>
    /// A dash stands in for a missing congregation, and likewise for a missing phone below.
    /// </summary>
    public string CongregationText => Person.HomeCongregation ?? "—";
    public string PhoneText => Person.Phone ?? "—";
    public string? Email => Person.Email;
    public bool HasEmail => !string.IsNullOrEmpty(Person.Email);
    /// <summary>
    /// An empty list shows the not-assigned text; otherwise the facility names are joined with
    /// commas.
    /// </summary>
    public string FacilitiesText => _facilityNames.Count == 0
        ? Strings.PrisonExternalNotAssigned
        : string.Join(", ", _facilityNames);
    public bool IsAssigned => _facilityNames.Count > 0;
}
