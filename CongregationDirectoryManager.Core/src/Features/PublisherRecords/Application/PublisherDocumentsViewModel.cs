using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Application;

/// <summary>The selected publisher's documents: a read-only document list and the shared detail pane bound to its target.</summary>
public sealed partial class PublisherDocumentsViewModel : ObservableObject, IDocumentList, IDisposable
{
    private readonly PublisherListViewModel _publishers;
    private readonly IDocumentService _documents;
    private readonly IDocumentsNavigator _navigator;
    private readonly DocumentDetailServices _detailServices;
    private readonly IDisposable _queueSubscription;
    private LinkTarget? _target;
    private DocumentPreviewViewModel? _lastPreview;
    private int _lastDetailId;
    private DocumentDetailTab _lastDetailTab;
    private string _publisherName = "";
    private bool _rowsStale = true;
    private bool _reloading;

    /// <param name="queue">Drives the live processing status on the documents' rows.</param>
    /// <param name="navigator">Opens the publisher's documents in the Documents page.</param>
    public PublisherDocumentsViewModel(PublisherListViewModel publishers, IDocumentService documents, IDocumentProcessingQueue queue, IDocumentsNavigator navigator, DocumentDetailServices detailServices)
    {
        ArgumentNullException.ThrowIfNull(publishers);
        ArgumentNullException.ThrowIfNull(documents);
        ArgumentNullException.ThrowIfNull(queue);
        ArgumentNullException.ThrowIfNull(navigator);
        ArgumentNullException.ThrowIfNull(detailServices);
        _publishers = publishers;
        _documents = documents;
        _navigator = navigator;
        _detailServices = detailServices;
        // The Progress wrapper posts events to the context it was created on, so rows are updated
        // there rather than on the queue's thread.
        _queueSubscription = queue.Subscribe(new Progress<ProcessingEvent>(OnProcessingEvent));
    }

    /// <summary>The publisher's documents, projected for display.</summary>
    public ObservableCollection<DocumentRowViewModel> Rows { get; } = [];

    /// <summary>The single selected row; selection loads its detail into <see cref="Detail"/>.</summary>
    [ObservableProperty] public partial DocumentRowViewModel? SelectedRow { get; set; }

    /// <summary>Always true for the publisher-embedded list: rows are always their compact size.</summary>
    public bool CompactRows => true;

    /// <summary>The shared detail pane for the selected document; null when nothing is selected.</summary>
    [ObservableProperty] public partial DocumentDetailViewModel? Detail { get; private set; }

    /// <summary>Counts the publisher's documents; opening them in the Documents page is only enabled when non-zero.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasDocuments)), NotifyPropertyChangedFor(nameof(TabHeader)),
     NotifyPropertyChangedFor(nameof(CountText)), NotifyPropertyChangedFor(nameof(StatusText)),
     NotifyCanExecuteChangedFor(nameof(OpenInDocumentsCommand))]
    public partial int DocumentCount { get; private set; }

    public bool HasDocuments => DocumentCount > 0;

    /// <summary>The tab label, counting the publisher's documents.</summary>
    public string TabHeader => string.Format(Strings.TabDocumentsCountFormat, DocumentCount);

    /// <summary>The "N documents" meta line.</summary>
    public string CountText => $"{DocumentCount} {DocumentsViewModel.DocumentWord(DocumentCount)}";

    /// <summary>The shared details bar's status: the publisher and their document count.</summary>
    public string StatusText => HasDocuments
        ? string.Format(Strings.PublisherDocumentsStatusFormat, _publisherName, DocumentCount, DocumentsViewModel.DocumentWord(DocumentCount))
        : "";

    /// <summary>True while the tab is the active one, gating the row load to when it's actually seen.</summary>
    [ObservableProperty] public partial bool IsActive { get; set; }

    /// <summary>Re-resolves the lane's link target from the publisher list, refreshes the tab title, and reloads the rows; resets state when no publisher is selected.</summary>
    public void Refresh()
    {
        var row = _publishers.SelectedRow;
        _target = row is null ? null : _documents.FindPublisherTarget(row.Publisher.Key);
        _publisherName = row?.Publisher.DisplayName ?? "";
        // With no selected publisher, or no link target for them, the count is zero and opening in
        // Documents stays disabled.
        DocumentCount = _target is { } t ? _documents.CountForPublisher(t.Id) : 0;
        // The publisher name may change while the count stays the same, in which case the count's
        // notification would not fire.
        OnPropertyChanged(nameof(StatusText));
        // An inactive tab only drops its rows and marks them stale; they are loaded when it next
        // becomes active.
        if (IsActive) LoadRows(SelectedRow?.Id);
        else DropRows();
    }

    [RelayCommand(CanExecute = nameof(HasDocuments))]
    private void OpenInDocuments()
    {
        if (_target is { } target) _navigator.OpenForPublisher(target.Id, target.DisplayName);
    }

    /// <summary>Loads the rows when the tab becomes active if a refresh arrived while it was away.</summary>
    partial void OnIsActiveChanged(bool value)
    {
        if (value && _rowsStale) LoadRows(SelectedRow?.Id);
    }

    /// <summary>Reloads the lane's documents and restores the same row when it still exists; the first one otherwise.</summary>
    private void LoadRows(int? selectId)
    {
        _rowsStale = false;
        var documents = _target is { } target
            ? _documents.List(new DocumentListQuery(LinkedPublisherId: target.Id))
            : (IReadOnlyList<Document>)[];
        var fresh = documents.Select(d => new DocumentRowViewModel(d, hit: null, ThumbnailFor(d.Id))).ToList();

        // While set, clearing the selection during the swap keeps the detail and its preview
        // alive, so the same document's preview can be reused when its row is reselected.
        _reloading = true;
        try
        {
            SelectedRow = null;
            Rows.Clear();
            foreach (var row in fresh) Rows.Add(row);
            // Prefers the row with the previous id; falls back to the first row, and stays null
            // when the list is empty.
            SelectedRow = Rows.FirstOrDefault(r => r.Id == selectId) ?? Rows.FirstOrDefault();
        }
        finally
        {
            _reloading = false;
        }
        // Only an empty list reaches here with no selection; the selection handler skipped
        // dropping the detail during the reload, so it is dropped now.
        if (SelectedRow is null) DropDetail();
    }

    /// <summary>Marks the rows out of date (reloaded when the tab is next shown) and clears them with their detail.</summary>
    private void DropRows()
    {
        _rowsStale = true;
        _reloading = true;
        try
        {
            SelectedRow = null;
            Rows.Clear();
        }
        finally
        {
            _reloading = false;
        }
        DropDetail();
    }

    private void DropDetail()
    {
        _lastPreview?.Dispose();
        _lastPreview = null;
        Detail = null;
    }

    private string? ThumbnailFor(int id) => _detailServices.FileStore.ThumbnailExists(id) ? _detailServices.FileStore.ThumbnailPath(id) : null;

    /// <summary>Applies one queue event to its row; Completed/Failed re-reads the lane so the row shows its final state.</summary>
    internal void OnProcessingEvent(ProcessingEvent processingEvent)
    {
        var row = Rows.FirstOrDefault(r => r.Id == processingEvent.DocumentId);
        // Events for documents not in this publisher's list are ignored.
        if (row is null) return;
        switch (processingEvent.Kind)
        {
            case ProcessingEventKind.Started: row.SetRunning(0, processingEvent.UnitTotal); break;
            case ProcessingEventKind.Progress: row.ApplyProgress(processingEvent.Unit, processingEvent.UnitTotal); break;
            case ProcessingEventKind.Completed:
            // Completed and Failed rebuild the whole lane, including the count, rather than
            // patching the row, so it shows its final stored state.
            case ProcessingEventKind.Failed: Refresh(); break;
        }
    }

    public void Dispose()
    {
        _queueSubscription.Dispose();
        _lastPreview?.Dispose();
    }

    /// <summary>Opening a row builds its detail, reusing the previous preview and tab when it was the same document.</summary>
    partial void OnSelectedRowChanged(DocumentRowViewModel? value)
    {
        // Records the outgoing detail's document and tab before the selection changes, so a reload
        // that reselects it can restore both.
        if (Detail is { } current)
        {
            _lastDetailId = current.Id;
            _lastDetailTab = current.SelectedTab;
        }
        if (value is null)
        {
            // During a reload the detail is kept for reuse; outside one, an empty selection clears
            // the pane.
            if (!_reloading) DropDetail();
            return;
        }
        var document = _documents.Get(value.Id);
        if (document is null)
        {
            DropDetail();
            return;
        }
        // Reuses the previous preview only when it belongs to the same document, so switching back
        // and forth on one row does not rebuild it.
        var preview = _lastPreview is { DocumentId: var id } existing && id == value.Id ? existing : null;
        var vm = new DocumentDetailViewModel(document, [], _detailServices, Refresh, preview: preview, mode: DocumentDetailMode.ReadOnly);
        // Restores the tab the user last had open, but only when returning to the same document.
        if (_lastDetailId == value.Id) vm.SelectedTab = _lastDetailTab;
        // A preview that was not reused is disposed here, so at most one preview is held at a
        // time.
        if (!ReferenceEquals(vm.Preview, _lastPreview))
        {
            _lastPreview?.Dispose();
            _lastPreview = vm.Preview;
        }
        Detail = vm;
    }
}
