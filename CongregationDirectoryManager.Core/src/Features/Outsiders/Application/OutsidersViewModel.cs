/*
 * Builds the Outsiders screen from the active service year. Reload reads the people and elders
 * through the service, makes one row view model per person, and works out the two shared
 * deadlines. ApplyFilter then copies the matching rows from _all into Rows. Each row keeps a
 * reference back to this view model, so its period edits come back through CommitPeriod. The
 * person commands write through the service and then call Reload, which finds the selected person
 * again by id. A change of active year also reloads the screen, and every change of view mode is
 * saved to settings.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Outsiders.Application;

/// <summary>
/// The Outsiders screen: the active service year's people (cards or table), the search and the
/// status filters, the shared period deadlines, and adding, editing and deleting a person through
/// the outsider dialog. The status filters look at the contact period that is running today.
/// </summary>
public sealed partial class OutsidersViewModel : ObservableObject
{
    private readonly IOutsiderService _service;
    private readonly IDialogService _dialogs;
    private readonly IActiveServiceYearProvider _activeYear;
    private readonly IDocumentsNavigator _documents;
    private readonly ISettingsStore _settings;
    /// <summary>
    /// The service's elder list for the year, passed as-is to the outsider dialog; the bound Elders
    /// collection adds the unassigned entry and any stored elders missing from this list.
    /// </summary>
    private IReadOnlyList<ElderOption> _elders = [];
    /// <summary>
    /// Every person of the year, before filtering; the counts, the toolbar summary and the name
    /// lists given to the dialog read this, not Rows.
    /// </summary>
    private List<OutsiderRowViewModel> _all = [];

    public OutsidersViewModel(IOutsiderService service, IDialogService dialogs,
        IActiveServiceYearProvider activeYear, IDocumentsNavigator documents, ISettingsStore settings)
    {
        ArgumentNullException.ThrowIfNull(service);
        ArgumentNullException.ThrowIfNull(dialogs);
        ArgumentNullException.ThrowIfNull(activeYear);
        ArgumentNullException.ThrowIfNull(documents);
        ArgumentNullException.ThrowIfNull(settings);
        _service = service;
        _dialogs = dialogs;
        _activeYear = activeYear;
        _documents = documents;
        _settings = settings;
        // The saved layout is restored first; OnViewModeChanged stores each later change.
        ViewMode = settings.Get(AppSettingKeys.OutsidersViewMode);
        // Any change of the active year rebuilds the whole screen; the call below fills it before
        // first display.
        activeYear.ActiveYearChanged += (_, _) => Reload();
        Reload();
    }

    public int ServiceYear { get; private set; }

    /// <summary>The people that pass the search and the filters, by name.</summary>
    public ObservableCollection<OutsiderRowViewModel> Rows { get; } = [];

    /// <summary>"Unassigned" first, then the year's elders.</summary>
    public ObservableCollection<ElderOption> Elders { get; } = [];

    [ObservableProperty]
    public partial OutsiderRowViewModel? SelectedRow { get; set; }

    [ObservableProperty]
    public partial string? SearchText { get; set; }

    [ObservableProperty]
    public partial bool FilterTodo { get; set; }

    [ObservableProperty]
    public partial bool FilterSucceeded { get; set; }

    [ObservableProperty]
    public partial bool FilterFailed { get; set; }

    [ObservableProperty]
    public partial bool FilterOverdue { get; set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCardsView), nameof(IsTableView))]
    public partial OutsidersViewMode ViewMode { get; set; }

    public bool IsCardsView
    {
        get => ViewMode == OutsidersViewMode.Cards;
        set { if (value) ViewMode = OutsidersViewMode.Cards; }
    }

    public bool IsTableView
    {
        get => ViewMode == OutsidersViewMode.Table;
        set { if (value) ViewMode = OutsidersViewMode.Table; }
    }

    /// <summary>The shared deadline of each period: what "Apply to all" writes and "Reset" restores.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ToolbarDeadlineSummary))]
    public partial DateTime? Period1Deadline { get; set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ToolbarDeadlineSummary))]
    public partial DateTime? Period2Deadline { get; set; }

    [ObservableProperty]
    public partial bool OverrideManualDeadlines { get; set; }

    public string HeaderDescription => string.Format(Strings.OutsidersDialogContactSectionFormat, ServiceYear);

    public string ToolbarSummary
    {
        get
        {
            // Counts everyone, not only the filtered rows, by the period running today. To do
            // includes overdue, so an overdue person counts in both figures: 3 pending and 2
            // overdue give "to do: 5 · overdue: 2".
            var current = _all.Select(r => r.PeriodOf(CurrentPeriod)).ToList();
            return $"{Strings.OutsidersFilterTodo}: {current.Count(p => p.IsPending || p.IsOverdue)}"
                + $" · {Strings.OutsidersFilterOverdue}: {current.Count(p => p.IsOverdue)}";
        }
    }

    public string ToolbarDeadlineSummary =>
        $"{Strings.OutsidersPeriod1Colon} {Format(Period1Deadline)} · {Strings.OutsidersPeriod2Colon} {Format(Period2Deadline)}";

    /// <summary>
    /// Search leaving 4 of 10 people shows "4 / 10".
    /// </summary>
    public string CountText => $"{Rows.Count} / {_all.Count}";

    public bool IsEmpty => _all.Count == 0;

    /// <summary>
    /// Kept apart from IsEmpty so the view can tell an empty year from a search or filter that
    /// matches nobody.
    /// </summary>
    public bool HasNoMatches => _all.Count > 0 && Rows.Count == 0;

    public string OpenDocumentsLabel => Strings.Documents;

    /// <summary>The contact period running today; the status filters and the summary look at it.</summary>
    private int CurrentPeriod => ContactWindow.Current(Today()).Period;

    public DateOnly Today() => DateOnly.FromDateTime(DateTime.Today);

    /// <summary>Reads the active year's people and elders again, keeping the selected person.</summary>
    public void Reload()
    {
        // Taken as an id because the old row objects are replaced below; the same person's new row
        // is found by it.
        var keep = SelectedRow?.PersonId;
        ServiceYear = _activeYear.ActiveYear;
        // Year 0 means no service year exists yet, so there is nothing to list.
        var rows = ServiceYear > 0 ? _service.List(ServiceYear) : [];
        _elders = ServiceYear > 0 ? _service.ListElders(ServiceYear) : [];

        Elders.Clear();
        // Publisher id 0 is the unassigned entry; ResolveElder maps a null id to 0, so periods
        // without an elder land here.
        Elders.Add(new ElderOption(0, Strings.OutsidersUnassignedElder));
        foreach (var elder in _elders) Elders.Add(elder);
        // An elder stored on a period but no longer eligible stays selectable, so the period keeps him.
        foreach (var period in rows.SelectMany(r => new[] { r.Period1, r.Period2 }))
        {
            // Each missing id is added once, since the check sees entries added earlier in this
            // loop; a missing name becomes an empty label.
            if (period.ResponsibleElderPublisherId is { } id && Elders.All(e => e.PublisherId != id))
                Elders.Add(new ElderOption(id, period.ResponsibleElderName ?? ""));
        }

        // With no service year both deadlines are null, so the toolbar shows dashes.
        Period1Deadline = ServiceYear > 0 ? SharedDeadline(rows, ContactWindow.Period1) : null;
        Period2Deadline = ServiceYear > 0 ? SharedDeadline(rows, ContactWindow.Period2) : null;
        // Built before ApplyFilter, which reads _all.
        _all = rows.Select(r => new OutsiderRowViewModel(r, this)).ToList();
        ApplyFilter();
        // Set after filtering; a kept person hidden by the current search or filters leaves the
        // selection null.
        SelectedRow = Rows.FirstOrDefault(r => r.PersonId == keep);
        OnPropertyChanged(nameof(HeaderDescription));
    }

    /// <summary>
    /// An unknown id falls back to the first entry, the unassigned option, which Reload always puts
    /// first.
    /// </summary>
    public ElderOption? ResolveElder(int? publisherId) =>
        Elders.FirstOrDefault(e => e.PublisherId == (publisherId ?? 0)) ?? Elders.FirstOrDefault();

    public void CommitPeriod(OutsiderPeriod period)
    {
        // Only the summary is raised again; Rows is not refiltered, so a row whose status changes
        // stays listed until the next filter change or reload.
        _service.UpdatePeriod(period);
        OnPropertyChanged(nameof(ToolbarSummary));
    }

    [RelayCommand]
    private async Task AddPerson()
    {
        if (ServiceYear <= 0) return;
        // Adding starts from a blank result; the dialog receives every current name.
        var context = new OutsiderDialogContext(OutsiderDialogMode.Add, ServiceYear, _elders,
            _all.Select(r => r.FullName).ToList(), new OutsiderDialogResult("", null, null, null, null));
        if (await _dialogs.ShowOutsiderDialogAsync(context) is not { } result) return;
        var added = _service.AddPerson(ServiceYear, new NewOutsider(result.FullName, result.RemovalDate, result.Notes,
            result.ContactInfo, result.ResponsibleElderPublisherId,
            DeadlineOf(ContactWindow.Period1), DeadlineOf(ContactWindow.Period2)));
        // The new person is selected by id after the reload; if the current filters hide them, the
        // selection ends up null.
        Reload();
        SelectedRow = Rows.FirstOrDefault(r => r.PersonId == added.Id);
    }

    /// <summary>Edits the given row (the table's edit button) or else the selected one.</summary>
    [RelayCommand]
    private async Task EditPerson(OutsiderRowViewModel? row)
    {
        // The row passed from the table's button takes precedence over the selection.
        if ((row ?? SelectedRow) is not { } target) return;
        var person = target.Person;
        // The name list leaves out the person being edited. Only the four person fields of the
        // record copy are written; periods and their elders are not touched here.
        var context = new OutsiderDialogContext(OutsiderDialogMode.Edit, ServiceYear, _elders,
            _all.Where(r => r != target).Select(r => r.FullName).ToList(),
            new OutsiderDialogResult(person.FullName, person.RemovalDate, person.Notes, person.ContactInfo, null));
        if (await _dialogs.ShowOutsiderDialogAsync(context) is not { } result) return;
        _service.UpdatePerson(person with
        {
            FullName = result.FullName,
            RemovalDate = result.RemovalDate,
            Notes = result.Notes,
            ContactInfo = result.ContactInfo,
        });
        // Set before Reload so it keeps this person's id and selects the refreshed row.
        SelectedRow = target;
        Reload();
    }

    [RelayCommand]
    private async Task DeletePerson()
    {
        if (SelectedRow is not { } target) return;
        if (!await _dialogs.ShowConfirmAsync(Strings.OutsidersDeletePerson, target.FullName)) return;
        _service.Delete(target.PersonId);
        // Cleared before Reload, so no row is reselected.
        SelectedRow = null;
        Reload();
    }

    /// <summary>Writes the two shared deadlines to everyone; personal ones only when asked to.</summary>
    [RelayCommand]
    private void ApplyDeadlinesToAll()
    {
        if (ServiceYear <= 0) return;
        // An unset deadline leaves that period as it is; OverrideManualDeadlines decides whether
        // personal deadlines are overwritten too.
        if (Period1Deadline is { } d1)
            _service.SetPeriodDeadline(ServiceYear, ContactWindow.Period1, DateOnly.FromDateTime(d1), OverrideManualDeadlines);
        if (Period2Deadline is { } d2)
            _service.SetPeriodDeadline(ServiceYear, ContactWindow.Period2, DateOnly.FromDateTime(d2), OverrideManualDeadlines);
        Reload();
    }

    [RelayCommand]
    private void ClearFilters()
    {
        SearchText = null;
        // Each assignment fires its change handler, so Rows may be rebuilt up to five times here.
        FilterTodo = FilterSucceeded = FilterFailed = FilterOverdue = false;
    }

    [RelayCommand]
    private void OpenDocuments()
    {
        if (SelectedRow is { } row) _documents.OpenForOutsider(row.PersonId, row.FullName);
    }

    partial void OnSearchTextChanged(string? value) => ApplyFilter();
    partial void OnFilterTodoChanged(bool value) => ApplyFilter();
    partial void OnFilterSucceededChanged(bool value) => ApplyFilter();
    partial void OnFilterFailedChanged(bool value) => ApplyFilter();
    partial void OnFilterOverdueChanged(bool value) => ApplyFilter();
    partial void OnViewModeChanged(OutsidersViewMode value) => _settings.Set(AppSettingKeys.OutsidersViewMode, value);

    /// <summary>
    /// A row shows when its name contains the search text (case and accents aside) and, when any
    /// status filter is on, its current period has one of the chosen statuses; "to do" covers
    /// pending and overdue.
    /// </summary>
    private void ApplyFilter()
    {
        // Read once so every row in this pass is judged against the same period.
        var period = CurrentPeriod;
        var anyStatus = FilterTodo || FilterSucceeded || FilterFailed || FilterOverdue;
        Rows.Clear();
        foreach (var row in _all)
        {
            var p = row.PeriodOf(period);
            // Trimmed so leading or trailing spaces in the box do not stop a match.
            if (!DiacriticFolding.Contains(row.FullName, SearchText?.Trim()))
                continue;
            // && binds tighter than ||, so the chosen statuses are alternatives: with To do and
            // Failed on, a pending, overdue or failed period passes, a done one does not.
            if (anyStatus && !(FilterTodo && (p.IsPending || p.IsOverdue) || FilterSucceeded && p.IsDone
                               || FilterFailed && p.IsFailed || FilterOverdue && p.IsOverdue))
                continue;
            Rows.Add(row);
        }
        OnPropertyChanged(nameof(CountText));
        OnPropertyChanged(nameof(IsEmpty));
        OnPropertyChanged(nameof(HasNoMatches));
        OnPropertyChanged(nameof(ToolbarSummary));
    }

    /// <summary>The deadline the period's non-personal rows share (the default when they differ).</summary>
    private DateTime SharedDeadline(IReadOnlyList<OutsiderRow> rows, int period) =>
        ContactWindow.SharedDeadline(rows.Where(r => !r.PeriodOf(period).DeadlineIsManual), ServiceYear, period)
            .ToDateTime(TimeOnly.MinValue);

    /// <summary>
    /// Uses the shared deadline of the period when one is set, else the period's default for the
    /// year; new people get these dates.
    /// </summary>
    private DateOnly DeadlineOf(int period) =>
        (period == ContactWindow.Period2 ? Period2Deadline : Period1Deadline) is { } d
            ? DateOnly.FromDateTime(d) : ContactWindow.DefaultDeadline(ServiceYear, period);

    /// <summary>
    /// A missing date is shown as a dash.
    /// </summary>
    private static string Format(DateTime? date) => date is { } d ? OutsiderDateFormat.Format(DateOnly.FromDateTime(d)) : "—";
}
