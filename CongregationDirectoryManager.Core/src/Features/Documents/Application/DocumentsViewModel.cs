/*
 * Drives the documents page. Every change to the search text, the filters, the sort or the deleted
 * switch calls Reload. Reload lists documents through the document service, runs the full-text
 * search when there is search text, and rebuilds the flat rows and the tag tree while keeping the
 * selected document by id. Selecting a row builds a DocumentDetailViewModel, reusing the preview
 * when the same document is selected again and disposing the previous preview otherwise.
 * Processing-queue events update rows in place or trigger a reload. Layout and sort choices are
 * written to the settings store, except while _suspendReload is set.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>
/// The Documents page: the archive listed or searched (full text with the filters for tags, person,
/// facility, kind and dates), flat or grouped by tag, sorted; the selected document's detail; adding,
/// scanning, and the processing queue's progress.
/// </summary>
public sealed partial class DocumentsViewModel : ObservableObject, IDocumentList, IDisposable
{
    private readonly IDocumentService _documents;
    private readonly ITagService _tags;
    private readonly IDocumentSearchService _search;
    private readonly IDocumentSearchIndex _searchIndex;
    private readonly IDocumentProcessingQueue _queue;
    private readonly IOcrAvailability _ocr;
    private readonly IScannerService _scanner;
    private readonly IDialogService _dialogs;
    private readonly ISettingsStore _settings;
    private readonly IActiveServiceYearProvider _serviceYear;
    private readonly DocumentDetailServices _detailServices;
    private readonly Func<ScanSessionViewModel> _scanSessions;
    /// <summary>
    /// Kept so that Dispose can end the queue subscription.
    /// </summary>
    private readonly IDisposable _queueSubscription;
    /// <summary>
    /// Holds the publishers, outsiders and facilities from the last reload; the person and facility
    /// pickers and each new detail are built from it.
    /// </summary>
    private IReadOnlyList<LinkTargetOption> _linkOptions = [];
    /// <summary>
    /// Set while ReloadCore runs. Property handlers that ReloadCore triggers then do not start a
    /// nested reload, and a null SelectedRow does not drop the detail.
    /// </summary>
    private bool _reloading;
    /// <summary>
    /// Set while several properties are assigned together, so that their change handlers neither
    /// reload nor persist settings until the batch ends.
    /// </summary>
    private bool _suspendReload;

    public DocumentsViewModel(
        IDocumentService documents,
        ITagService tags,
        IDocumentSearchService search,
        IDocumentSearchIndex searchIndex,
        IDocumentProcessingQueue queue,
        IOcrAvailability ocr,
        IScannerService scanner,
        IDialogService dialogs,
        ISettingsStore settings,
        IActiveServiceYearProvider serviceYear,
        DocumentDetailServices detailServices,
        Func<ScanSessionViewModel> scanSessions)
    {
        _documents = documents ?? throw new ArgumentNullException(nameof(documents));
        _tags = tags ?? throw new ArgumentNullException(nameof(tags));
        _search = search ?? throw new ArgumentNullException(nameof(search));
        _searchIndex = searchIndex ?? throw new ArgumentNullException(nameof(searchIndex));
        _queue = queue ?? throw new ArgumentNullException(nameof(queue));
        _ocr = ocr ?? throw new ArgumentNullException(nameof(ocr));
        _scanner = scanner ?? throw new ArgumentNullException(nameof(scanner));
        _dialogs = dialogs ?? throw new ArgumentNullException(nameof(dialogs));
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        _serviceYear = serviceYear ?? throw new ArgumentNullException(nameof(serviceYear));
        _detailServices = detailServices ?? throw new ArgumentNullException(nameof(detailServices));
        _scanSessions = scanSessions ?? throw new ArgumentNullException(nameof(scanSessions));

        // The first option has no kind and means no kind filter; the constructor and ClearFilters
        // both select it by index 0.
        KindOptions = [new(null, "Wszystkie rodzaje"), .. Enum.GetValues<DocumentKind>().Select(k => new DocumentKindOption(k, DocumentKindDisplay.Label(k)))];
        SortOptions =
        [
            new(DocumentSortKey.DateAdded, "Data dodania"),
            new(DocumentSortKey.DocumentDate, "Data dokumentu"),
            new(DocumentSortKey.Title, "Tytuł"),
        ];

        // Suspended so that the assignments below, which raise change handlers, do not reload once
        // each or write back to settings the values just read from them.
        _suspendReload = true;
        SelectedKind = KindOptions[0];
        // The stored sort key must match one of the three options above, because First throws when
        // nothing matches.
        SelectedSort = SortOptions.First(o => o.Key == settings.Get(AppSettingKeys.DocumentsSortKey));
        SortDescending = settings.Get(AppSettingKeys.DocumentsSortDescending);
        IsTreeLayout = settings.Get(AppSettingKeys.DocumentsListLayout) == DocumentListLayout.TagTree;
        IsCompactRows = settings.Get(AppSettingKeys.DocumentsListCompact);
        AreFiltersExpanded = settings.Get(AppSettingKeys.DocumentsFiltersExpanded);
        PaneWidth = settings.Get(AppSettingKeys.DocumentsMasterPaneWidth);
        IsPaneCollapsed = settings.Get(AppSettingKeys.DocumentsMasterPaneCollapsed);
        _suspendReload = false;

        // Progress posts to the context this page was built on, so rows change on the UI thread.
        _queueSubscription = queue.Subscribe(new Progress<ProcessingEvent>(OnProcessingEvent));
        // A single reload after all options are set fills the list.
        Reload();
    }

    /// <summary>"1 dokument", "2 dokumenty", "5 dokumentów".</summary>
    public static string DocumentWord(int count)
    {
        // Applies the Polish plural rule. A count of 1 takes the singular; counts ending in 2 to
        // 4, except those ending in 12 to 14, take "dokumenty"; all others take "dokumentów". For
        // example 22 gives mod10 2 and mod100 22, so "dokumenty"; 12 gives mod100 12, so
        // "dokumentów"; 0 and 5 give "dokumentów".
        if (count == 1) return "dokument";
        int mod10 = count % 10, mod100 = count % 100;
        return mod10 is >= 2 and <= 4 && mod100 is not (>= 12 and <= 14) ? "dokumenty" : "dokumentów";
    }

    // --- List -------------------------------------------------------------

    public ObservableCollection<DocumentRowViewModel> Rows { get; } = [];

    [ObservableProperty]
    public partial DocumentRowViewModel? SelectedRow { get; set; }

    public bool CompactRows => IsCompactRows;

    public bool IsCompact => IsCompactRows;

    public ObservableCollection<DocumentTagNodeViewModel> TreeNodes { get; } = [];

    [ObservableProperty]
    public partial object? SelectedTreeNode { get; set; }

    [ObservableProperty]
    public partial DocumentDetailViewModel? SelectedDocument { get; private set; }

    public bool IsAvailable => true;

    public string HeaderDescription => $"{Rows.Count} {DocumentWord(Rows.Count)}";

    public string ResultCountText => IsSearching
        ? $"Znaleziono: {Rows.Count}"
        : $"{Rows.Count} {DocumentWord(Rows.Count)}";

    /// <summary>
    /// An empty list counts as "no documents at all" only when no search, filter or deleted switch
    /// narrows it; otherwise ShowNoMatches is true instead, so exactly one of the two holds
    /// whenever Rows is empty.
    /// </summary>
    public bool ShowNoDocuments => Rows.Count == 0 && !IsSearching && !HasActiveFilters && !ShowDeleted;

    public bool ShowNoMatches => Rows.Count == 0 && !ShowNoDocuments;

    // --- Search -----------------------------------------------------------

    [ObservableProperty]
    public partial string SearchText { get; set; } = "";

    /// <summary>
    /// Whitespace-only text counts as no search, so the list falls back to the sorted listing.
    /// </summary>
    private bool IsSearching => !string.IsNullOrWhiteSpace(SearchText);

    [ObservableProperty]
    public partial bool IsSearchHelpOpen { get; set; }

    public IReadOnlyList<SearchSyntaxHelpRow> SearchHelpRows { get; } =
    [
        new("umowa najmu", "dokumenty zawierające oba słowa"),
        new("\"umowa najmu\"", "dokładnie ta fraza"),
        new("umow*", "słowa zaczynające się od „umow”"),
        new("kowalsky~", "podobne słowa (literówki)"),
        new("umowa OR aneks", "jedno z dwóch słów; NOT wyklucza słowo"),
        new("tytuł:umowa", "szukaj w polu: tytuł:, treść:, notatki:"),
        new("tag:faktura", "dokumenty z tym tagiem"),
        new("osoba:Kowalski", "dokumenty powiązane z osobą (zakład: dla zakładów)"),
        new("data:[2024-01-01 DO 2024-12-31]", "data dokumentu w zakresie (także 01.01.2024, *)"),
        new("swiadectwo", "wielkość liter i polskie znaki są pomijane"),
    ];

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasSearchSuggestion))]
    public partial string? SearchSuggestionText { get; private set; }

    public bool HasSearchSuggestion => SearchSuggestionText is not null;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasDidYouMean))]
    public partial string? DidYouMeanText { get; private set; }

    public bool HasDidYouMean => DidYouMeanText is not null;

    [RelayCommand]
    private void ApplyDidYouMean()
    {
        // Assigning SearchText starts a reload through OnSearchTextChanged.
        if (DidYouMeanText is { } text) SearchText = text;
    }

    partial void OnSearchTextChanged(string value) => Reload();

    // --- Filters ----------------------------------------------------------

    [ObservableProperty]
    public partial bool AreFiltersExpanded { get; set; }

    [RelayCommand]
    private void ToggleFilters() => AreFiltersExpanded = !AreFiltersExpanded;

    public ObservableCollection<TagFilterViewModel> TagFilters { get; } = [];

    public bool HasTags => TagFilters.Count > 0;

    /// <summary>Replaced (and raised) only when the people differ: the picker box is still closing when its pick reloads.</summary>
    public IReadOnlyList<LinkTargetOption> People { get; private set; } = [];

    [ObservableProperty]
    public partial LinkTargetOption? SelectedPerson { get; set; }

    [ObservableProperty]
    public partial string PersonFilterText { get; set; } = "";

    /// <summary>
    /// Only an option with a target filters; a placeholder option without one does not.
    /// </summary>
    public bool HasPersonFilter => SelectedPerson?.Target is not null;

    [RelayCommand]
    private void ClearPersonFilter()
    {
        SelectedPerson = null;
        PersonFilterText = "";
    }

    /// <summary>
    /// Rebuilt on each read. A leading option with no target means any facility, and the facility
    /// targets from the last reload follow it.
    /// </summary>
    public IReadOnlyList<LinkTargetOption> FacilityOptions =>
        [new LinkTargetOption(null, "Wszystkie zakłady"), .. _linkOptions.Where(o => o.Target is { IsFacility: true })];

    /// <summary>
    /// Reads the targets from the last reload, so it changes only after a reload.
    /// </summary>
    public bool HasFacilities => _linkOptions.Any(o => o.Target is { IsFacility: true });

    [ObservableProperty]
    public partial LinkTargetOption? SelectedFacility { get; set; }

    public IReadOnlyList<DocumentKindOption> KindOptions { get; }

    [ObservableProperty]
    public partial DocumentKindOption? SelectedKind { get; set; }

    [ObservableProperty]
    public partial DateTime? DateFrom { get; set; }

    [ObservableProperty]
    public partial DateTime? DateTo { get; set; }

    [ObservableProperty]
    public partial bool ShowDeleted { get; set; }

    /// <summary>
    /// Queries the deleted count on every read; for example 3 deleted documents give "Usunięte
    /// (3)", and with none the count is left out.
    /// </summary>
    public string ShowDeletedLabel => _documents.CountDeleted() is var n and > 0 ? $"Usunięte ({n})" : "Usunięte";

    /// <summary>
    /// Holds one entry per narrowing filter, in a fixed order. The "all kinds" option has no kind,
    /// so it adds nothing. Dates are formatted dd.MM.yyyy regardless of the current culture.
    /// </summary>
    private IReadOnlyList<string> ActiveFilterNames =>
    [
        .. TagFilters.Where(t => t.IsOn).Select(t => "tag: " + t.Name),
        .. SelectedPerson?.Target is { } person ? ["osoba: " + person.DisplayName] : Array.Empty<string>(),
        .. SelectedFacility?.Target is { } facility ? ["zakład: " + facility.DisplayName] : Array.Empty<string>(),
        .. SelectedKind?.Kind is { } kind ? ["rodzaj: " + DocumentKindDisplay.Label(kind)] : Array.Empty<string>(),
        .. DateFrom is { } from ? ["od: " + from.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture)] : Array.Empty<string>(),
        .. DateTo is { } to ? ["do: " + to.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture)] : Array.Empty<string>(),
    ];

    /// <summary>
    /// Each tag that is switched on counts as one filter, so two tags and a date give 3.
    /// </summary>
    public int ActiveFilterCount => ActiveFilterNames.Count;

    public bool HasActiveFilters => ActiveFilterCount > 0;

    public bool IsFilterBadgeVisible => HasActiveFilters;

    public string ActiveFiltersTooltip => string.Join("\n", ActiveFilterNames);

    [RelayCommand]
    private void ClearFilters()
    {
        // Batched so that the handlers of the assignments below do not each reload; one Reload
        // follows. SearchText is cleared as well, while ShowDeleted keeps its value.
        _suspendReload = true;
        foreach (var tag in TagFilters) tag.IsOn = false;
        SelectedPerson = null;
        PersonFilterText = "";
        SelectedFacility = null;
        SelectedKind = KindOptions[0];
        DateFrom = DateTo = null;
        SearchText = "";
        _suspendReload = false;
        Reload();
    }

    /// <summary>
    /// Each filter change reloads at once, unless a batch has set _suspendReload.
    /// </summary>
    partial void OnSelectedPersonChanged(LinkTargetOption? value) => Reload();
    partial void OnSelectedFacilityChanged(LinkTargetOption? value) => Reload();
    partial void OnSelectedKindChanged(DocumentKindOption? value) => Reload();
    partial void OnDateFromChanged(DateTime? value) => Reload();
    partial void OnDateToChanged(DateTime? value) => Reload();
    partial void OnShowDeletedChanged(bool value) => Reload();

    // --- Layout and sort --------------------------------------------------

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsFlatLayout))]
    public partial bool IsTreeLayout { get; set; }

    public bool IsFlatLayout
    {
        get => !IsTreeLayout;
        set => IsTreeLayout = !value;
    }

    /// <summary>
    /// A layout change is only persisted, because every reload fills both the rows and the tree.
    /// </summary>
    partial void OnIsTreeLayoutChanged(bool value) =>
        Persist(AppSettingKeys.DocumentsListLayout, value ? DocumentListLayout.TagTree : DocumentListLayout.Flat);

    [ObservableProperty, NotifyPropertyChangedFor(nameof(CompactRows), nameof(IsCompact))]
    public partial bool IsCompactRows { get; set; }

    partial void OnIsCompactRowsChanged(bool value) => Persist(AppSettingKeys.DocumentsListCompact, value);

    partial void OnAreFiltersExpandedChanged(bool value) => Persist(AppSettingKeys.DocumentsFiltersExpanded, value);

    public IReadOnlyList<DocumentSortOption> SortOptions { get; }

    [ObservableProperty]
    public partial DocumentSortOption? SelectedSort { get; set; }

    partial void OnSelectedSortChanged(DocumentSortOption? value)
    {
        // A null selection neither persists nor reloads.
        if (value is null) return;
        Persist(AppSettingKeys.DocumentsSortKey, value.Key);
        Reload();
    }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(SortDirectionIcon), nameof(SortDirectionTooltip))]
    public partial bool SortDescending { get; set; }

    public AppIcon SortDirectionIcon => SortDescending ? AppIcon.ChevronDown : AppIcon.ChevronUp;

    public string SortDirectionTooltip => SortDescending ? "Malejąco" : "Rosnąco";

    [RelayCommand]
    private void ToggleSortDirection()
    {
        // SortDescending has no change handler, so the direction is persisted and the list
        // reloaded here.
        SortDescending = !SortDescending;
        Persist(AppSettingKeys.DocumentsSortDescending, SortDescending);
        Reload();
    }

    [RelayCommand]
    private void ExpandAllNodes()
    {
        foreach (var node in TreeNodes) node.IsExpanded = true;
    }

    [RelayCommand]
    private void CollapseAllNodes()
    {
        foreach (var node in TreeNodes) node.IsExpanded = false;
    }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsPaneExpanded))]
    public partial bool IsPaneCollapsed { get; set; }

    public bool IsPaneExpanded => !IsPaneCollapsed;

    public string CollapsedPaneLabel => ResultCountText;

    [ObservableProperty]
    public partial double PaneWidth { get; set; }

    [RelayCommand]
    private void CollapsePane() => IsPaneCollapsed = true;

    [RelayCommand]
    private void ExpandPane() => IsPaneCollapsed = false;

    partial void OnIsPaneCollapsedChanged(bool value) => Persist(AppSettingKeys.DocumentsMasterPaneCollapsed, value);

    /// <summary>Stores the pane width once a splitter drag ends.</summary>
    public void CommitPaneWidth() => Persist(AppSettingKeys.DocumentsMasterPaneWidth, (int)Math.Round(PaneWidth));

    // --- Banners and queue ------------------------------------------------

    public bool ShowInactiveBanner => !_ocr.Check().IsAvailable;

    public string InactiveBannerText => Strings.DocumentsOcrUnavailable;

    [ObservableProperty]
    public partial bool IsNoticeOpen { get; set; }

    [ObservableProperty]
    public partial string NoticeMessage { get; private set; } = "";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsQueueProcessing))]
    public partial bool IsQueueActive { get; private set; }

    /// <summary>
    /// True only while the last event was not Idle and the queue snapshot names a current document.
    /// </summary>
    public bool IsQueueProcessing => IsQueueActive && _queue.Snapshot.CurrentDocumentId is not null;

    [ObservableProperty]
    public partial string QueueStatusText { get; private set; } = "";

    [ObservableProperty]
    public partial double QueueProgress { get; private set; }

    [RelayCommand]
    private void CancelCurrentQueueItem() => _queue.CancelCurrent();

    public bool IsScannerAvailable => _scanner.IsAvailable;

    /// <summary>
    /// Runs on the context captured by the Progress created in the constructor.
    /// </summary>
    private void OnProcessingEvent(ProcessingEvent e)
    {
        // The document may not be listed, for example when a filter hides it; the row updates
        // below are then skipped.
        var row = Rows.FirstOrDefault(r => r.Id == e.DocumentId);
        switch (e.Kind)
        {
            case ProcessingEventKind.Started:
                row?.SetRunning(0, e.UnitTotal);
                break;
            case ProcessingEventKind.Progress:
                row?.ApplyProgress(e.Unit, e.UnitTotal);
                break;
            case ProcessingEventKind.Completed:
            case ProcessingEventKind.Failed:
            case ProcessingEventKind.Cancelled:
                // A finished, failed or cancelled document has a new status in the store, so the
                // whole list is read again rather than patched.
                Reload();
                break;
        }

        IsQueueActive = e.Kind != ProcessingEventKind.Idle;
        // Takes the fraction of units done, clamped to 0..1; for example unit 3 of 12 gives 0.25,
        // and a total of 0 gives 0.
        QueueProgress = e.UnitTotal > 0 ? Math.Clamp((double)e.Unit / e.UnitTotal, 0, 1) : 0;
        // Idle clears the text; otherwise the queued count is shown only when it is above zero.
        QueueStatusText = e.Kind == ProcessingEventKind.Idle ? "" :
            e.QueuedCount > 0 ? $"Przetwarzanie: {e.Title} · w kolejce: {e.QueuedCount}" : $"Przetwarzanie: {e.Title}";
        // Raised by hand, because IsQueueProcessing also reads the queue snapshot, which no setter
        // here tracks.
        OnPropertyChanged(nameof(IsQueueProcessing));
    }

    // --- Loading ----------------------------------------------------------

    /// <summary>Re-reads the tags, link targets and the listed (or found) documents, keeping the selection.</summary>
    public void Reload()
    {
        // Returns without work while a batch is being set up or a reload is already running, so
        // calls made by handlers that ReloadCore triggers are dropped.
        if (_suspendReload || _reloading) return;
        _reloading = true;
        try
        {
            ReloadCore();
        }
        finally
        {
            // Cleared in finally, so an exception in ReloadCore does not block later reloads.
            _reloading = false;
        }
    }

    private void ReloadCore()
    {
        // Link targets are read again for the active service year on every reload.
        _linkOptions = [.. _documents.ListLinkTargets(_serviceYear.ActiveYear).Select(t => new LinkTargetOption(t))];
        List<LinkTargetOption> people = [.. _linkOptions.Where(o => o.Target is { IsFacility: false })];
        // People is replaced only when its contents differ, so a picker that is still closing is
        // not reset by the reload its own pick caused.
        if (!people.SequenceEqual(People))
        {
            People = people;
            OnPropertyChanged(nameof(People));
        }

        RefreshTagFilters();

        var selectedTags = TagFilters.Where(t => t.IsOn).Select(t => t.Name).ToList();
        // The tag filters are matched to the stored tags by name, ignoring case, to get the ids
        // the list query needs.
        var tagIds = _tags.List().Where(t => selectedTags.Contains(t.Tag.Name, StringComparer.OrdinalIgnoreCase)).Select(t => t.Tag.Id).ToList();
        var person = SelectedPerson?.Target;
        var facility = SelectedFacility?.Target;
        DateOnly? from = DateFrom is { } f ? DateOnly.FromDateTime(f) : null;
        DateOnly? to = DateTo is { } t ? DateOnly.FromDateTime(t) : null;
        // A null array means no kind filter.
        var kinds = SelectedKind?.Kind is { } kind ? new[] { kind } : null;

        // The list query runs even while searching, because its filters, including the deleted
        // switch, decide which hits are kept.
        var listed = _documents.List(new DocumentListQuery(
            IncludeDeleted: false,
            DeletedOnly: ShowDeleted,
            TagIds: tagIds.Count > 0 ? tagIds : null,
            LinkedPublisherId: person?.Kind == LinkTargetKind.Publisher ? person.Id : null,
            LinkedOutsiderId: person?.Kind == LinkTargetKind.Outsider ? person.Id : null,
            Kinds: kinds,
            DateFrom: from,
            DateTo: to,
            LinkedFacilityId: facility?.Id));

        List<DocumentRowViewModel> rows;
        // Both search hints are cleared first, so a plain listing shows neither.
        SearchSuggestionText = null;
        DidYouMeanText = null;
        if (IsSearching)
        {
            var result = _search.Search(new DocumentSearchRequest(SearchText, selectedTags, person?.PersonKey, kinds, from, to,
                FacilityKey: facility?.PersonKey));
            // The search finds only the live documents; the list query applies the deleted switch.
            var byId = listed.ToDictionary(d => d.Id);
            // Rows keep the order of the search hits and are not passed through Sort; a hit whose
            // document is not in the listed set is dropped.
            rows = [.. result.Hits.Where(h => byId.ContainsKey(h.DocumentId)).Select(h => NewRow(byId[h.DocumentId], h))];
            // The hint appears only when the search result reports that it fell back to a literal
            // search.
            SearchSuggestionText = result.UsedSyntaxFallback ? "Zapytanie nie jest poprawną składnią — szukano dosłownie." : null;
            DidYouMeanText = result.DidYouMean;
        }
        else
        {
            // Without search text, the listed documents are ordered here by the selected key and
            // direction.
            rows = [.. Sort(listed).Select(d => NewRow(d, null))];
        }

        // The selection is cleared before the rows are replaced and restored by id afterwards; the
        // null in between does not drop the detail, because _reloading is set.
        var keepId = SelectedRow?.Id;
        SelectedRow = null;
        Rows.Clear();
        foreach (var row in rows) Rows.Add(row);
        // The tree is rebuilt from the same rows, so both layouts show one result set.
        BuildTree();
        SelectedRow = Rows.FirstOrDefault(r => r.Id == keepId);
        // The detail is dropped only when the previously selected document is no longer listed.
        if (SelectedRow is null) DropDetail();

        // The search index status is checked on every reload, so a reported problem shows as a
        // notice and the notice closes once the problem is gone.
        var problem = _searchIndex.Status.Problem;
        NoticeMessage = problem ?? "";
        IsNoticeOpen = problem is not null;

        // These computed properties depend on rows, filters, link targets and services that raise
        // no notifications of their own, so they are raised together here.
        foreach (var name in new[]
                 {
                     nameof(HeaderDescription), nameof(ResultCountText), nameof(ShowNoDocuments), nameof(ShowNoMatches),
                     nameof(FacilityOptions), nameof(HasFacilities), nameof(HasTags), nameof(HasPersonFilter),
                     nameof(ActiveFilterCount), nameof(HasActiveFilters), nameof(IsFilterBadgeVisible), nameof(ActiveFiltersTooltip),
                     nameof(ShowDeletedLabel), nameof(CollapsedPaneLabel), nameof(ShowInactiveBanner), nameof(IsScannerAvailable),
                 })
        {
            OnPropertyChanged(name);
        }
    }

    private IEnumerable<Document> Sort(IEnumerable<Document> documents)
    {
        // Falls back to date added when no sort option is selected.
        var key = SelectedSort?.Key ?? DocumentSortKey.DateAdded;
        Func<Document, object?> selector = key switch
        {
            DocumentSortKey.DocumentDate => d => d.DocumentDate,
            DocumentSortKey.Title => d => d.Title,
            _ => d => d.CreatedAtUtc,
        };
        // Titles compare by the current culture, ignoring case. The dates use the default
        // comparer, under which a null document date sorts before any value.
        IComparer<object?> comparer = key == DocumentSortKey.Title
            ? Comparer<object?>.Create((a, b) => StringComparer.CurrentCultureIgnoreCase.Compare((string?)a, (string?)b))
            : Comparer<object?>.Default;
        return SortDescending ? documents.OrderByDescending(selector, comparer) : documents.OrderBy(selector, comparer);
    }

    private DocumentRowViewModel NewRow(Document document, DocumentSearchHit? hit) =>
        new(document, hit, _detailServices.FileStore.ThumbnailExists(document.Id) ? _detailServices.FileStore.ThumbnailPath(document.Id) : null);

    /// <summary>
    /// Updates the tag filters in place, so a tag's on state survives reloads. Filters whose name
    /// no longer exists are removed, existing ones get the new color and count, and new tags are
    /// appended with Reload passed in as their callback.
    /// </summary>
    private void RefreshTagFilters()
    {
        var tags = _tags.List();
        foreach (var stale in TagFilters.Where(f => tags.All(t => t.Tag.Name != f.Name)).ToList())
        {
            TagFilters.Remove(stale);
        }
        foreach (var tag in tags)
        {
            if (TagFilters.FirstOrDefault(f => f.Name == tag.Tag.Name) is { } existing)
                existing.Update(tag.Tag.Color, tag.DocumentCount);
            else
                TagFilters.Add(new TagFilterViewModel(tag.Tag.Name, tag.Tag.Color, tag.DocumentCount, Reload));
        }
    }

    private void BuildTree()
    {
        // Collects the names of the groups that are now collapsed, so they stay collapsed after
        // the rebuild while new groups start expanded.
        var expanded = TreeNodes.Where(n => !n.IsExpanded).Select(n => n.Name).ToHashSet();
        TreeNodes.Clear();
        var colors = _tags.List().ToDictionary(t => t.Tag.Name, t => t.Tag.Color);
        // A document with several tags appears once under each of its tags; groups are ordered by
        // name in the current culture, ignoring case.
        foreach (var group in Rows.SelectMany(r => r.Tags.Select(tag => (tag.Name, Row: r)))
                     .GroupBy(x => x.Name)
                     .OrderBy(g => g.Key, StringComparer.CurrentCultureIgnoreCase))
        {
            TreeNodes.Add(new DocumentTagNodeViewModel(group.Key, colors.GetValueOrDefault(group.Key), false,
                [.. group.Select(x => new DocumentTreeLeafViewModel(x.Row))]) { IsExpanded = !expanded.Contains(group.Key) });
        }
        // Documents without tags go into a final "Bez tagu" group, which is added only when at
        // least one such document exists.
        var untagged = Rows.Where(r => !r.HasTags).Select(r => new DocumentTreeLeafViewModel(r)).ToList();
        if (untagged.Count > 0)
        {
            TreeNodes.Add(new DocumentTagNodeViewModel("Bez tagu", null, true, untagged) { IsExpanded = !expanded.Contains("Bez tagu") });
        }
    }

    private void DropDetail()
    {
        // The preview is disposed together with the detail, since no detail is left to own it.
        SelectedDocument?.Preview?.Dispose();
        SelectedDocument = null;
    }

    partial void OnSelectedTreeNodeChanged(object? value)
    {
        // Only a leaf selects a document; choosing a tag group leaves the selection as it was.
        if (value is DocumentTreeLeafViewModel leaf) SelectedRow = leaf.Document;
    }

    partial void OnSelectedRowChanged(DocumentRowViewModel? value)
    {
        if (value is null)
        {
            // During a reload the null is transient, so the detail is kept until ReloadCore
            // decides whether the document is still listed.
            if (!_reloading) DropDetail();
            return;
        }
        // The document is read again with its pages; if it was removed after the list was built,
        // the detail is dropped.
        var document = _documents.Get(value.Id);
        if (document is null)
        {
            DropDetail();
            return;
        }
        // While searching, the detail gets a highlighter for the current query together with the
        // row's BestUnit.
        var search = IsSearching ? new DocumentSearchContext(_search.CreateHighlighter(SearchText), value.BestUnit) : null;
        // Selecting the same document again, as happens after a reload, passes its existing
        // preview to the new detail instead of disposing it.
        var shared = SelectedDocument?.Id == value.Id ? SelectedDocument.Preview : null;
        // A preview of another document has no owner left once the detail is replaced.
        if (shared is null) SelectedDocument?.Preview?.Dispose();
        var detail = new DocumentDetailViewModel(document, _linkOptions, _detailServices, Reload, search, shared);
        // A RequeueRequested event from the detail places that document id on the processing
        // queue.
        detail.RequeueRequested += (_, id) => _queue.Enqueue(id);
        SelectedDocument = detail;
    }

    // --- Adding -----------------------------------------------------------

    [RelayCommand]
    private Task AddDocumentAsync() => AddDocumentsAsync(null, []);

    [RelayCommand]
    private async Task ScanAsync()
    {
        // A fresh session from the factory is reset before the scan dialog opens; a null result
        // means nothing was scanned.
        var session = _scanSessions();
        session.Reset();
        var pdf = await _dialogs.ShowScanDialogAsync(session);
        if (pdf is not null)
        {
            await AddDocumentsAsync(null, [pdf]);
        }
    }

    /// <summary>Opens the add dialog, optionally with a person or facility already linked and files already queued.</summary>
    public async Task AddDocumentsAsync(LinkTarget? linkTo, IReadOnlyList<string> files)
    {
        // Link targets are loaded here when no reload has filled them yet.
        if (_linkOptions.Count == 0) _linkOptions = [.. _documents.ListLinkTargets(_serviceYear.ActiveYear).Select(t => new LinkTargetOption(t))];
        var add = new AddDocumentViewModel(_linkOptions, [.. _tags.List().Select(t => t.Tag)],
            _settings.Get(AppSettingKeys.DocumentsKeepOriginalDefault), _ocr.Check().IsAvailable, _documents, _dialogs);
        // A preset link is added first, then the given files are added to the dialog before it is
        // shown.
        if (linkTo is not null) add.AddPerson(linkTo);
        await add.AddPathsAsync(files);
        var requests = await _dialogs.ShowAddDocumentAsync(add);
        // A cancelled or empty dialog adds nothing.
        if (requests is null || requests.Count == 0) return;

        int? lastId = null;
        foreach (var request in requests)
        {
            // Each request is stored, indexed and then queued for processing, one at a time, so
            // the indexer runs before the queue sees the document.
            var document = await _documents.AddAsync(request, CancellationToken.None);
            await _detailServices.Indexer.IndexAsync(document.Id, CancellationToken.None);
            _queue.Enqueue(document.Id);
            lastId = document.Id;
        }
        Reload();
        // After the reload, the last added document is selected if it is listed; otherwise the
        // previous selection stays.
        SelectedRow = Rows.FirstOrDefault(r => r.Id == lastId) ?? SelectedRow;
    }

    // --- Navigation from other pages ---------------------------------------

    /// <summary>Shows the documents of one publisher, outsider or facility (the other filters cleared).</summary>
    public void ShowFor(LinkTarget target)
    {
        ArgumentNullException.ThrowIfNull(target);
        // The filters are cleared first, so the person or facility filter set below is the only
        // one active; its change handler then reloads.
        ClearFilters();
        // The picker's existing option with the same PersonKey is reused so the picker can show it
        // as selected; a target not in the list is wrapped in a new option.
        var option = _linkOptions.FirstOrDefault(o => o.Target?.PersonKey == target.PersonKey) ?? new LinkTargetOption(target);
        if (target.IsFacility) SelectedFacility = option;
        else SelectedPerson = option;
    }

    /// <summary>Shows the subject's documents and opens the add dialog with the subject linked.</summary>
    public Task AddDocumentFor(LinkTarget target)
    {
        // The list is filtered to the subject before the add dialog opens with that subject
        // linked.
        ShowFor(target);
        return AddDocumentsAsync(target, []);
    }

    /// <summary>
    /// Ends the queue subscription, so no further events reach this page.
    /// </summary>
    public void Dispose() => _queueSubscription.Dispose();

    private void Persist<T>(SettingDefinition<T> definition, T value)
    {
        // Skipped while _suspendReload is set, so the values loaded in the constructor are not
        // written back.
        if (!_suspendReload) _settings.Set(definition, value);
    }
}
