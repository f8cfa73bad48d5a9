/*
 * Backs a page that lists prison facilities with a search box and, for the selected facility, tabs
 * for its assigned publishers, inmates, monthly counts and linked documents. Reload pulls every
 * facility with its assignments and inmates from the service into _all. ApplyFilter copies the
 * matches into Rows and picks a selection, and each selection change refreshes the inmate list,
 * the month table for the active service year and the documents panel. Add and edit actions open
 * one form at a time through ActiveForm, passing a save callback that writes through the service
 * and reloads, and a shared cancel callback that asks before discarding input.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

public sealed partial class PrisonFacilitiesViewModel : ObservableObject, IFormPage
{
    /// <summary>
    /// Tab indices used to return to the right tab after a form saves; AddFacility goes back to tab
    /// 0 instead.
    /// </summary>
    public const int PublishersTabIndex = 1;
    public const int InmatesTabIndex = 2;
    public const int StatisticsTabIndex = 3;
    public const int DocumentsTabIndex = 4;

    private readonly IPrisonFacilityService _service;
    private readonly IDialogService _dialogs;
    private readonly IActiveServiceYearProvider _activeYear;
    private readonly IStatusReporter _status;
    private readonly TimeProvider _time;

    public PrisonFacilitiesViewModel(
        IPrisonFacilityService service,
        IDialogService dialogs,
        IActiveServiceYearProvider activeYear,
        LinkedDocumentsViewModel documents,
        IStatusReporter status,
        TimeProvider? timeProvider = null)
    {
        ArgumentNullException.ThrowIfNull(service);
        ArgumentNullException.ThrowIfNull(dialogs);
        ArgumentNullException.ThrowIfNull(activeYear);
        ArgumentNullException.ThrowIfNull(documents);
        ArgumentNullException.ThrowIfNull(status);
        _service = service;
        _dialogs = dialogs;
        _activeYear = activeYear;
        Documents = documents;
        _status = status;
        // A caller can pass its own TimeProvider to fix "today"; null falls back to the system
        // clock.
        _time = timeProvider ?? TimeProvider.System;
        // The month table shows the active year, so a year switch rebuilds it for the new year.
        _activeYear.ActiveYearChanged += (_, _) => BuildMonthlyRows();
    }

    public LinkedDocumentsViewModel Documents { get; }

    /// <summary>
    /// Holds every facility row from the last Reload, unfiltered; Rows holds only the search
    /// matches, and the form name lists are drawn from _all so a search never hides an existing
    /// name.
    /// </summary>
    private List<PrisonFacilityRowViewModel> _all = [];
    public ObservableCollection<PrisonFacilityRowViewModel> Rows { get; } = [];

    [ObservableProperty] private string _search = "";

    /// <summary>
    /// A selection change re-evaluates the four selection-dependent commands so their buttons
    /// enable or disable at once.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasSelection), nameof(ShowSelectHint)),
     NotifyCanExecuteChangedFor(nameof(EditFacilityCommand), nameof(DeleteFacilityCommand),
         nameof(AssignPublisherCommand), nameof(AddInmateCommand))]
    private PrisonFacilityRowViewModel? _selectedRow;

    [ObservableProperty] private int _selectedTabIndex;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowSelectHint))]
    public partial bool ShowNoFacilitiesHint { get; private set; } = true;

    [ObservableProperty] public partial bool ShowNoMatchHint { get; private set; }
    /// <summary>
    /// Shows a count of zero until the first Reload formats the real count.
    /// </summary>
    [ObservableProperty] public partial string StatusText { get; private set; } = string.Format(Strings.PrisonFacilitiesStatusFormat, 0);

    public bool HasSelection => SelectedRow is not null;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsFormOpen))]
    public partial PrisonFormViewModel? ActiveForm { get; private set; }

    public bool IsFormOpen => ActiveForm is not null;
    /// <summary>
    /// False when no form is open.
    /// </summary>
    public bool HasUnsavedChanges => ActiveForm?.HasUnsavedChanges == true;

    public ObservableCollection<InmateRowViewModel> Inmates { get; } = [];
    public ObservableCollection<MonthlyCountRowViewModel> MonthlyRows { get; } = [];

    [ObservableProperty] private string _inmateSearch = "";

    // Mutually exclusive: empty means all inmates.
    [ObservableProperty,
     NotifyPropertyChangedFor(nameof(FilterInterested), nameof(FilterPublishers),
         nameof(FilterBaptized), "HasStatusFilter")]
    private InmateStatus? _inmateStatusFilter;

    [RelayCommand]
    private void ClearInmateStatusFilter() => InmateStatusFilter = null;

    public bool HasStatusFilter => InmateStatusFilter is not null;

    [ObservableProperty,
     NotifyPropertyChangedFor(nameof(IsScopeInFacility), nameof(IsScopeOut), nameof(IsScopeAll))]
    private InmateListScope _inmateScope;

    [ObservableProperty] public partial bool ShowNoInmatesHint { get; private set; }

    /// <summary>
    /// Each of these three toggles sets its own status as the only filter when switched on;
    /// switching it off clears the filter only if that status was the active one, so turning off an
    /// inactive toggle changes nothing.
    /// </summary>
    public bool FilterInterested
    {
        get => InmateStatusFilter == InmateStatus.Interested;
        set => SetStatusFilter(InmateStatus.Interested, value);
    }

    public bool FilterPublishers
    {
        get => InmateStatusFilter == InmateStatus.Publisher;
        set => SetStatusFilter(InmateStatus.Publisher, value);
    }

    public bool FilterBaptized
    {
        get => InmateStatusFilter == InmateStatus.Baptized;
        set => SetStatusFilter(InmateStatus.Baptized, value);
    }

    /// <summary>
    /// Only a true value is written, so these behave like radio buttons: a button being cleared
    /// because another was chosen does not reset the scope.
    /// </summary>
    public bool IsScopeInFacility
    {
        get => InmateScope == InmateListScope.InFacility;
        set
        {
            if (value) InmateScope = InmateListScope.InFacility;
        }
    }

    public bool IsScopeOut
    {
        get => InmateScope == InmateListScope.Out;
        set
        {
            if (value) InmateScope = InmateListScope.Out;
        }
    }

    public bool IsScopeAll
    {
        get => InmateScope == InmateListScope.All;
        set
        {
            if (value) InmateScope = InmateListScope.All;
        }
    }

    [ObservableProperty] public partial string StatisticsIntro { get; private set; } = "";
    /// <summary>
    /// The dash stays while no month of the active year has recorded values.
    /// </summary>
    [ObservableProperty] public partial string AverageInterested { get; private set; } = "—";
    [ObservableProperty] public partial string AveragePublishers { get; private set; } = "—";
    [ObservableProperty] public partial string AverageBaptized { get; private set; } = "—";

    /// <summary>
    /// With no facilities at all, the no-facilities hint shows in place of the select hint.
    /// </summary>
    public bool ShowSelectHint => SelectedRow is null && !ShowNoFacilitiesHint;
    private DateOnly Today => DateOnly.FromDateTime(_time.GetLocalNow().DateTime);

    /// <summary>
    /// Closes any open form before reloading so the page opens on the list.
    /// </summary>
    public void Load()
    {
        ActiveForm = null;
        Reload();
    }

    /// <summary>
    /// The selected id is captured first because ApplyFilter replaces every row object and would
    /// otherwise lose the selection. One shared "today" is passed to every row so all rows judge
    /// dates against the same day.
    /// </summary>
    public void Reload()
    {
        var keepId = SelectedRow?.Id;
        var today = Today;
        _all = _service.ListFacilities()
            .Select(f => new PrisonFacilityRowViewModel(f,
                _service.ListAssignments(f.Id), _service.ListInmates(f.Id), today)).ToList();
        StatusText = string.Format(Strings.PrisonFacilitiesStatusFormat, _all.Count);
        ApplyFilter(keepId);
    }

    /// <summary>
    /// Keeps the current facility selected if it still matches the new search; otherwise
    /// ApplyFilter falls back to the first match.
    /// </summary>
    partial void OnSearchChanged(string value) => ApplyFilter(SelectedRow?.Id);

    /// <summary>
    /// Runs on every selection change, including a change to null, so all three panels always
    /// follow the selection.
    /// </summary>
    partial void OnSelectedRowChanged(PrisonFacilityRowViewModel? value)
    {
        ApplyInmateFilter();
        BuildMonthlyRows();
        Documents.Show(value?.Id, value?.Name ?? "");
    }

    /// <summary>
    /// Documents.IsActive is true only while the documents tab is showing.
    /// </summary>
    partial void OnSelectedTabIndexChanged(int value) =>
        Documents.IsActive = value == DocumentsTabIndex;

    /// <summary>
    /// Rebuilds Inmates from the selected facility by scope, then status, then a
    /// diacritic-insensitive search over name and ward. For example, scope Out with the Baptized
    /// filter keeps only baptized inmates who are out and whose name or ward contains the trimmed
    /// search text. With no selection, the list stays empty and the no-inmates hint is hidden.
    /// </summary>
    private void ApplyInmateFilter()
    {
        Inmates.Clear();
        if (SelectedRow is not { } row)
        {
            ShowNoInmatesHint = false;
            return;
        }

        var needle = InmateSearch.Trim();
        foreach (var inmate in row.InmateRows)
        {
            // True means skip: InFacility skips inmates who are out, Out skips those still inside,
            // and All skips none.
            if (InmateScope switch
                {
                    InmateListScope.InFacility => inmate.IsOut,
                    InmateListScope.Out => !inmate.IsOut,
                    _ => false,
                })
                continue;
            if (InmateStatusFilter is { } status && inmate.Inmate.Status != status)
                continue;
            if (!DiacriticFolding.Contains($"{inmate.DisplayName} {inmate.Inmate.Ward}", needle)) continue;
            Inmates.Add(inmate);
        }

        ShowNoInmatesHint = Inmates.Count == 0;
    }

    partial void OnInmateSearchChanged(string value) => ApplyInmateFilter();
    partial void OnInmateStatusFilterChanged(InmateStatus? value) => ApplyInmateFilter();
    partial void OnInmateScopeChanged(InmateListScope value) => ApplyInmateFilter();

    /// <summary>
    /// Rebuilds the month table for the selected facility and the active year, adding one row per
    /// entry of ServiceMonthNames.All. The row index serves as the month ordinal, both to look up
    /// stored counts and to compare with the current month. Months with no stored count get the
    /// dictionary default.
    /// </summary>
    private void BuildMonthlyRows()
    {
        MonthlyRows.Clear();
        if (SelectedRow is not { } row)
            return;

        var year = _activeYear.ActiveYear;
        var todayLocal = _time.GetLocalNow().DateTime;
        // Ordinal of today's month within the active service year; at most one row index equals it
        // and is marked current.
        var current = ServiceMonthCalendar.OrdinalFor(todayLocal, year);
        // Expects at most one stored count per month ordinal, since ToDictionary throws on a
        // duplicate key.
        var counts = _service.ListMonthlyCounts(row.Id, year)
            .ToDictionary(c => c.MonthOrdinal);

        for (var i = 0; i < ServiceMonthNames.All.Length; i++)
        {
            var month = ServiceMonthNames.All[i];
            MonthlyRows.Add(new MonthlyCountRowViewModel(
                i,
                ServiceMonthNames.Map[month],
                ServiceMonthCalendar.IsInFuture(month, year, todayLocal),
                i == current,
                counts.GetValueOrDefault(i),
                CommitMonth));
        }

        // The intro pairs the year with the facility's current tallies taken from its row.
        StatisticsIntro = string.Format(Strings.PrisonStatisticsIntroFormat,
            year, row.Counts.Interested, row.Counts.Publishers, row.Counts.Baptized);
        UpdateAverages();
    }

    /// <summary>
    /// Save callback given to every month row. A row without values is ignored. A blank row deletes
    /// that month's stored count, and any other row stores its three numbers and note. A
    /// PrisonMinistryException from storing is reported as a warning by Write. The averages are
    /// then recalculated so the summary follows the table.
    /// </summary>
    private void CommitMonth(MonthlyCountRowViewModel month)
    {
        if (SelectedRow is not { } row || month.Values is not (var interested, var publishers, var baptized))
            return;
        var year = _activeYear.ActiveYear;
        if (month.IsBlank)
            _service.ClearMonthlyCount(row.Id, year, month.MonthOrdinal);
        else
            Write(() => _service.SetMonthlyCount(new FacilityMonthlyCount(
                row.Id, year, month.MonthOrdinal, interested, publishers, baptized, month.Note)));
        UpdateAverages();
    }

    /// <summary>
    /// Averages only the months that have values and are not blank. For example, two recorded
    /// months with 4 and 7 interested give 5.5, formatted with one decimal in the current culture.
    /// </summary>
    private void UpdateAverages()
    {
        var recorded = MonthlyRows.Where(m => !m.IsBlank && m.Values is not null)
            .Select(m => m.Values!.Value).ToList();
        AverageInterested = Mean(recorded, v => v.Interested);
        AveragePublishers = Mean(recorded, v => v.Publishers);
        AverageBaptized = Mean(recorded, v => v.Baptized);
    }

    private static string Mean(List<(int Interested, int Publishers, int Baptized)> recorded,
        Func<(int Interested, int Publishers, int Baptized), int> pick) =>
        recorded.Count == 0 ? "—" : recorded.Average(pick).ToString("0.0", CultureInfo.CurrentCulture);

    [RelayCommand]
    private void ClearSearch() => Search = "";

    [RelayCommand]
    private void AddFacility() => ActiveForm = new FacilityFormViewModel(
        null,
        _all.Select(r => r.Name).ToList(),
        facility =>
        {
            var added = _service.AddFacility(facility);
            ActiveForm = null;
            Search = "";
            SelectedTabIndex = 0;
            Reload();
            SelectedRow = Rows.FirstOrDefault(r => r.Id == added.Id);
            _status.Report(StatusSeverity.Info, Strings.PrisonFacilityAdded);
        },
        ConfirmDiscardAsync);

    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void EditFacility()
    {
        if (SelectedRow is not { } row)
            return;
        ActiveForm = new FacilityFormViewModel(
            row.Facility,
            _all.Where(r => r.Id != row.Id).Select(r => r.Name).ToList(),
            facility =>
            {
                // The with expression forces the update onto the selected facility's id, whatever
                // id the form returns.
                _service.UpdateFacility(facility with { Id = row.Id });
                ActiveForm = null;
                Reload();
                _status.Report(StatusSeverity.Info, Strings.PrisonFacilityUpdated);
            },
            ConfirmDiscardAsync);
    }

    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void DeleteFacility()
    {
        if (SelectedRow is not { } row)
            return;
        // The facility's assignments, inmates and counts go with it (cascade).
        _service.DeleteFacility(row.Id);
        // The deleted id no longer exists, so ApplyFilter selects the first remaining row.
        Reload();
        _status.Report(StatusSeverity.Info, string.Format(Strings.DeletedStatusFormat, row.Name));
    }

    /// <summary>
    /// The forms' cancel: closes the open form, asking first when it holds unsaved input.
    /// </summary>
    private async Task ConfirmDiscardAsync()
    {
        // Closes without asking when nothing is unsaved; if the user declines to discard, the form
        // stays open.
        if (HasUnsavedChanges && !await PrisonFormViewModel.AskToDiscardAsync(_dialogs))
            return;
        ActiveForm = null;
    }

    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void AssignPublisher()
    {
        if (SelectedRow is not { } row)
            return;
        // Ids of publishers already assigned here, kept separate for congregation and external
        // publishers; OfType<int> drops null ids.
        var takenPublishers = row.Assignments.Select(a => a.Assignment.PublisherId).OfType<int>().ToHashSet();
        var takenExternal = row.Assignments.Select(a => a.Assignment.ExternalPublisherId).OfType<int>().ToHashSet();
        // The pickers offer only publishers not yet assigned to this facility; congregation
        // publishers are listed for the active service year.
        var context = new AssignmentFormContext(
            row.Name,
            Initial: null,
            _service.ListCongregationPublishers(_activeYear.ActiveYear)
                .Where(p => !takenPublishers.Contains(p.PublisherId)).ToList(),
            _service.ListExternalPublishers().Where(p => !takenExternal.Contains(p.Id)).ToList(),
            row.Coordinator?.DisplayName);
        ActiveForm = new AssignmentFormViewModel(
            context,
            result =>
            {
                // When the form created a new external publisher, it is stored first and its new
                // id is used for the assignment.
                var externalId = result.NewExternalPublisher is { } plain
                    ? _service.AddExternalPublisher(plain).Id
                    : result.ExternalPublisherId;
                _service.Assign(new NewFacilityAssignment(
                    row.Id, result.PublisherId, externalId, result.PermitValidUntil, result.IsCoordinator));
                ReturnFromAssignmentForm(Strings.PrisonPublisherAssigned);
            },
            ConfirmDiscardAsync);
    }

    [RelayCommand]
    private void EditAssignment(FacilityAssignmentRowViewModel assignment)
    {
        if (SelectedRow is not { } row || assignment is null)
            return;
        // The coordinator's name is passed only when the coordinator is a different assignment;
        // editing the coordinator's own assignment passes null.
        var keptCoordinator = row.Coordinator?.Id != assignment.Assignment.Id
            ? row.Coordinator?.DisplayName
            : null;
        var context = new AssignmentFormContext(
            row.Name, assignment.Assignment, [], [], keptCoordinator);
        ActiveForm = new AssignmentFormViewModel(
            context,
            result =>
            {
                _service.UpdateAssignment(assignment.Assignment.Id, result.PermitValidUntil, result.IsCoordinator);
                ReturnFromAssignmentForm(Strings.PrisonAssignmentUpdated);
            },
            ConfirmDiscardAsync);
    }

    /// <summary>
    /// Shared ending for both assignment forms: it closes the form, shows the publishers tab,
    /// reloads so the change is listed, then reports.
    /// </summary>
    private void ReturnFromAssignmentForm(string status)
    {
        ActiveForm = null;
        SelectedTabIndex = PublishersTabIndex;
        Reload();
        _status.Report(StatusSeverity.Info, status);
    }

    [RelayCommand]
    private void RemoveAssignment(FacilityAssignmentRowViewModel assignment)
    {
        if (assignment is null)
            return;
        _service.RemoveAssignment(assignment.Assignment.Id);
        Reload();
        _status.Report(StatusSeverity.Info, string.Format(Strings.PrisonAssignmentRemovedFormat, assignment.DisplayName));
    }

    /// <summary>
    /// Filters _all by a diacritic-insensitive match on name and city, or keeps every row when the
    /// trimmed search is empty. It then rebuilds Rows, sets both hints, and selects the row with
    /// keepId, else the first row, else none. For example, three facilities and a search matching
    /// none give ShowNoMatchHint true and no selection.
    /// </summary>
    private void ApplyFilter(int? keepId)
    {
        var needle = Search.Trim();
        var filtered = needle.Length == 0
            ? _all
            : _all.Where(r => DiacriticFolding.Contains(
                $"{r.Name} {r.Facility.City}",
                needle)).ToList();
        Rows.Clear();
        foreach (var row in filtered)
            Rows.Add(row);
        ShowNoFacilitiesHint = _all.Count == 0;
        ShowNoMatchHint = _all.Count > 0 && Rows.Count == 0;
        SelectedRow = Rows.FirstOrDefault(r => r.Id == keepId) ?? Rows.FirstOrDefault();
    }

    [RelayCommand(CanExecute = nameof(HasSelection))]
    private void AddInmate()
    {
        if (SelectedRow is { } row)
            ActiveForm = new InmateFormViewModel(InmateContext(row, null),
                inmate =>
                {
                    // FacilityId is forced to the selected facility.
                    _service.AddInmate(inmate with { FacilityId = row.Id });
                    ReturnFromInmateForm(Strings.PrisonInmateAdded);
                }, ConfirmDiscardAsync, null);
    }

    [RelayCommand]
    private void EditInmate(InmateRowViewModel? inmateRow)
    {
        if (SelectedRow is { } row && inmateRow is not null)
            ActiveForm = new InmateFormViewModel(InmateContext(row, inmateRow.Inmate),
                inmate =>
                {
                    // Id and FacilityId are forced so the update lands on the inmate being edited,
                    // in this facility.
                    _service.UpdateInmate(inmate with { Id = inmateRow.Inmate.Id, FacilityId = row.Id });
                    ReturnFromInmateForm(Strings.PrisonInmateUpdated);
                }, ConfirmDiscardAsync, () => DeleteInmateAsync(inmateRow));
    }

    /// <summary>
    /// Runs synchronously and returns a completed task to fit the form's asynchronous delete
    /// callback.
    /// </summary>
    private Task DeleteInmateAsync(InmateRowViewModel inmateRow)
    {
        _service.DeleteInmate(inmateRow.Inmate.Id);
        ReturnFromInmateForm(string.Format(Strings.DeletedStatusFormat, inmateRow.DisplayName));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Gives the inmate form the facility's name and id, the inmate being edited (null when
    /// adding), and the facility's assignments.
    /// </summary>
    private static InmateFormContext InmateContext(PrisonFacilityRowViewModel row, Inmate? initial) =>
        new(row.Name, row.Id, initial, row.Assignments.Select(a => a.Assignment).ToList());

    private void ReturnFromInmateForm(string status)
    {
        ActiveForm = null;
        SelectedTabIndex = InmatesTabIndex;
        Reload();
        _status.Report(StatusSeverity.Info, status);
    }

    /// <summary>
    /// Copies the facility's current tallies into a month row; future months are skipped.
    /// </summary>
    [RelayCommand]
    private void FillMonthFromList(MonthlyCountRowViewModel? month)
    {
        if (SelectedRow is not { } row || month is null || month.IsFuture)
            return;
        month.FillFrom(row.Counts);
        _status.Report(StatusSeverity.Info,
            string.Format(Strings.PrisonMonthFilledFormat, month.MonthLabel.ToLowerInvariant()));
    }

    private void SetStatusFilter(InmateStatus status, bool on)
    {
        if (on)
            InmateStatusFilter = status;
        else if (InmateStatusFilter == status)
            InmateStatusFilter = null;
    }

    /// <summary>
    /// Runs a service write and turns a PrisonMinistryException into a warning in the status bar;
    /// other exceptions propagate.
    /// </summary>
    private void Write(Action write)
    {
        try
        {
            write();
        }
        catch (PrisonMinistryException ex)
        {
            _status.Report(StatusSeverity.Warning, ex.Message);
        }
    }
}
