/*
 * Edits one prison facility by copying an existing facility's fields into editable string
 * properties, with nulls becoming empty strings, or starting blank for a new one. Every read of
 * Draft builds a fresh PrisonFacility from the trimmed fields and keeps the existing Id. Unsaved
 * changes are found by comparing the current Draft with the baseline Draft taken in the
 * constructor. Saving needs only a non-blank name; a matching name among otherNames only raises a
 * warning, and Commit hands the current Draft to the save callback.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>
/// Edit form for one prison facility: name, address, telephone, e-mail and two contact
/// people (the director and a separate contact person). Creates and updates share this
/// form; editing a facility keeps its identity so the inmates assigned to it stay assigned.
/// </summary>
public sealed partial class FacilityFormViewModel : PrisonFormViewModel
{
    private readonly PrisonFacility? _initial;
    private readonly IReadOnlyList<string> _otherNames;
    private readonly Action<PrisonFacility> _save;
    private readonly PrisonFacility _baseline;

    /// <summary>
    /// A null initial means the form creates a new facility, and the breadcrumb then shows the
    /// new-facility label instead of a name; otherNames and save must be non-null or construction
    /// throws.
    /// </summary>
    public FacilityFormViewModel(PrisonFacility? initial, IReadOnlyList<string> otherNames, Action<PrisonFacility> save, Func<Task> cancel)
        : base(Strings.PrisonFacilities, initial?.Name ?? Strings.PrisonFacilityNewCrumb, cancel)
    {
        ArgumentNullException.ThrowIfNull(otherNames);
        ArgumentNullException.ThrowIfNull(save);
        _initial = initial;
        _otherNames = otherNames;
        _save = save;

        if (initial is not null)
        {
            Name = initial.Name;
            Street = initial.Street ?? "";
            PostalCode = initial.PostalCode ?? "";
            City = initial.City ?? "";
            Phone = initial.Phone ?? "";
            Email = initial.Email ?? "";
            Notes = initial.Notes ?? "";
            Director.Fill(initial.Director);
            ContactPerson.Fill(initial.ContactPerson);
        }
        else
        {
            // A new facility's director starts with the default title.
            Director.PersonTitle = Strings.PrisonFacilityFormDirectorTitlePlaceholder;
        }

        // The baseline is taken last, after the fields and the default director title are set, so
        // it matches the form as first shown.
        _baseline = Draft;
    }

    /// <summary>Changing the name re-evaluates the duplicate-name warning.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowDuplicateWarning))]
    private string name = "";

    [ObservableProperty] private string street = "";
    [ObservableProperty] private string postalCode = "";
    [ObservableProperty] private string city = "";
    [ObservableProperty] private string phone = "";
    [ObservableProperty] private string email = "";
    [ObservableProperty] private string notes = "";

    public FacilityPersonFormViewModel Director { get; } = new(Strings.PrisonFacilityDirectorCard, Strings.PrisonFacilityFormDirectorTitlePlaceholder);
    public FacilityPersonFormViewModel ContactPerson { get; } = new(Strings.PrisonFacilityContactCard, Strings.PrisonFacilityFormContactTitlePlaceholder);

    /// <summary>The name the user typed collides with another facility's (diacritic-folded; warn-not-block).</summary>
    public bool ShowDuplicateWarning =>
        TrimToNull(Name) is { } typed && _otherNames.Any(n => DiacriticFolding.Fold(n) == DiacriticFolding.Fold(typed));

    /// <summary>
    /// Whether a blank name blocks saving is decided entirely by TrimToNull.
    /// </summary>
    public override bool CanSave => TrimToNull(Name) is not null;

    public override string SaveHint => Strings.PrisonFacilitySaveHint;

    public override bool HasUnsavedChanges => Draft != _baseline;

    /// <summary>
    /// A new facility gets Id 0, while an edited one keeps _initial.Id, so its assigned inmates
    /// stay linked.
    /// </summary>
    private PrisonFacility Draft =>
        new(
            _initial?.Id ?? 0,
            Name.Trim(),
            TrimToNull(Street),
            TrimToNull(PostalCode),
            TrimToNull(City),
            TrimToNull(Phone),
            TrimToNull(Email),
            ReadPerson(Director),
            ReadPerson(ContactPerson),
            TrimToNull(Notes));

    protected override void Commit() => _save(Draft);

    /// <summary>
    /// A FacilityContact object is always built, even when all four person fields are empty.
    /// </summary>
    private static FacilityContact ReadPerson(FacilityPersonFormViewModel person) =>
        new(TrimToNull(person.Name), TrimToNull(person.PersonTitle), TrimToNull(person.Phone), TrimToNull(person.Email));

    /// <summary>
    /// This generated-property hook tells the base class that CanSave may have changed after each
    /// name edit.
    /// </summary>
    partial void OnNameChanged(string value) => NotifySaveStateChanged();
}
