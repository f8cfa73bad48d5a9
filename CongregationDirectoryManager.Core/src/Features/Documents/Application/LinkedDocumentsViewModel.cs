using System;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>The documents tab shown inside a facility / publisher / outsider page —
/// the document list and a read-only detail card filtered to that subject, with
/// commands that open the documents page for it (or add a new document for it there).</summary>
public sealed partial class LinkedDocumentsViewModel : ObservableObject, IDocumentList, IDisposable
{
    private readonly IDocumentService _documents;
    private readonly IDocumentsNavigator _navigator;
    private readonly DocumentDetailServices _detailServices;
    private LinkTarget? _target;
    private DocumentPreviewViewModel? _lastPreview;
    private bool _reloading;

    public LinkedDocumentsViewModel(IDocumentService documents, IDocumentsNavigator navigator,
        DocumentDetailServices detailServices)
    {
        ArgumentNullException.ThrowIfNull(documents);
        ArgumentNullException.ThrowIfNull(navigator);
        ArgumentNullException.ThrowIfNull(detailServices);
        _documents = documents;
        _navigator = navigator;
        _detailServices = detailServices;
    }

    /// <summary>The subject's documents as list rows.</summary>
    public ObservableCollection<DocumentRowViewModel> Rows { get; } = [];

    [ObservableProperty]
    public partial DocumentRowViewModel? SelectedRow { get; set; }

    public bool CompactRows => true;

    /// <summary>The read-only document card for the selected row, or null when
    /// nothing's selected.</summary>
    [ObservableProperty]
    public partial DocumentDetailViewModel? Detail { get; private set; }

    /// <summary>Number of documents linked to the current subject; drives the tab
    /// header and the count text.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TabHeader))]
    [NotifyPropertyChangedFor(nameof(CountText))]
    [NotifyPropertyChangedFor(nameof(HasDocuments))]
    public partial int DocumentCount { get; private set; }

    public bool HasDocuments => DocumentCount > 0;

    public string TabHeader => string.Format(Strings.TabDocumentsCountFormat, DocumentCount);

    public string CountText => $"{DocumentCount} {DocumentsViewModel.DocumentWord(DocumentCount)}";

    /// <summary>Rows load only while the tab is active, so an off-screen page never queries.</summary>
    [ObservableProperty]
    public partial bool IsActive { get; set; }

    /// <summary>Bind the page to a subject, load the tab header's count and, while
    /// active, its documents.</summary>
    public void Show(int? facilityId, string? facilityName) =>
        Show(facilityId is { } id ? new LinkTarget(LinkTargetKind.Facility, id, facilityName) : null);

    public void Show(LinkTarget? target)
    {
        _target = target;
        // Any kind that is neither facility nor publisher is counted as an outsider, the same
        // fallback OpenInDocuments and LoadRows use.
        DocumentCount = target is null ? 0 :
            target.IsFacility ? _documents.CountForFacility(target.Id) :
            target.Kind == LinkTargetKind.Publisher ? _documents.CountForPublisher(target.Id) : _documents.CountForOutsider(target.Id);
        // The commands' CanExecute depends on _target, which is a plain field and raises no change
        // notification itself.
        OpenInDocumentsCommand.NotifyCanExecuteChanged();
        AddDocumentCommand.NotifyCanExecuteChanged();
        // While the tab is inactive only the count is queried; the rows load when IsActive turns
        // true.
        if (IsActive) LoadRows();
    }

    private bool HasTarget => _target is not null;

    /// <summary>"Open in Dokumente" — switch to the Documents page pre-filtered to this
    /// subject.</summary>
    [RelayCommand(CanExecute = nameof(HasTarget))]
    private void OpenInDocuments()
    {
        // The guard also covers direct calls that bypass CanExecute.
        if (_target is not { } target) return;
        if (target.IsFacility) _navigator.OpenForFacility(target.Id, target.DisplayName);
        else if (target.Kind == LinkTargetKind.Publisher) _navigator.OpenForPublisher(target.Id, target.DisplayName);
        else _navigator.OpenForOutsider(target.Id, target.DisplayName);
    }

    /// <summary>"Add document" — switch to the Documents page with a new document
    /// already linked to this subject (facility or publisher).</summary>
    [RelayCommand(CanExecute = nameof(HasTarget))]
    private void AddDocument()
    {
        if (_target is not { } target) return;
        // No branch handles outsiders, so for an outsider subject the command is enabled but does
        // nothing.
        if (target.IsFacility) _navigator.AddDocumentForFacility(target.Id, target.DisplayName);
        else if (target.Kind == LinkTargetKind.Publisher) _navigator.AddDocumentForPublisher(target.Id, target.DisplayName);
    }

    /// <summary>Reloads the subject's rows, keeping the selected document when it is
    /// still listed, else selecting the first row.</summary>
    private void LoadRows() {
        var keepId = SelectedRow?.Id;
        var docs = (_target is { IsFacility: true } fa
            ? _documents.List(new DocumentListQuery(LinkedFacilityId: fa.Id))
            : _target is { Kind: LinkTargetKind.Publisher } p ? _documents.List(new DocumentListQuery(LinkedPublisherId: p.Id))
            : _target is { } o ? _documents.List(new DocumentListQuery(LinkedOutsiderId: o.Id))
            : Array.Empty<Document>());
        // The flag stays set until the finally block, so an exception while building rows cannot
        // leave it stuck.
        _reloading = true;
        try
        {
            // Clearing first, under the reload flag, keeps the old detail and preview alive while
            // rows are rebuilt, so a kept selection can reuse its preview instead of rebuilding
            // it.
            SelectedRow = null;   // re-asserted below
            Rows.Clear();
            foreach (var doc in docs) Rows.Add(new DocumentRowViewModel(doc, hit: null, thumbnailPath: ThumbnailFor(doc.Id)));
            // The previous document stays selected only if it is still listed, else the first row
            // is chosen; with no rows this is null and the detail is dropped below.
            SelectedRow = Rows.FirstOrDefault(r => r.Id == keepId) ?? Rows.FirstOrDefault();
        }
        finally { _reloading = false; }
        // The null assignment inside the reload skipped DropDetail, so an empty reload has to
        // clear the card here.
        if (SelectedRow is null) DropDetail();
    }

    /// <summary>Unselect and empty the list (the page went hidden) — nothing fetched
    /// until IsActive flips true again.</summary>
    private void DropRows()
    {
        // The flag keeps the null selection from disposing the preview mid-clear; DropDetail then
        // releases it exactly once.
        _reloading = true;
        try { SelectedRow = null; Rows.Clear(); }
        finally { _reloading = false; }
        DropDetail();
    }

    /// <summary>Disposes the held preview and clears the detail card.</summary>
    private void DropDetail()
    {
        _lastPreview?.Dispose();
        _lastPreview = null;
        Detail = null;
    }

    /// <summary>Saved thumbnail path for a row, or null when no thumbnail file exists.</summary>
    private string? ThumbnailFor(int id) => _detailServices.FileStore.ThumbnailExists(id)
        ? _detailServices.FileStore.ThumbnailPath(id) : null;

    /// <summary>Releases the held preview.</summary>
    public void Dispose() => _lastPreview?.Dispose();

    partial void OnSelectedRowChanged(DocumentRowViewModel? value)
    {
        // During a reload or a drop, a null selection is only a passing state and must not dispose
        // the preview that the reselected row may reuse.
        if (value is null) { if (!_reloading) DropDetail(); return; }
        var document = _documents.Get(value.Id);
        // The row can outlive its document, for example after a deletion elsewhere; the card is
        // then cleared rather than showing stale data.
        if (document is null) { DropDetail(); return; }
        // reuse the preview already in hand for the same document; a different
        // document builds a fresh one, and the old preview is disposed then.
        var reusable = _lastPreview is { } lp && lp.DocumentId == value.Id ? lp : null;
        // Link changes made from the card reload the rows, so the list and count stay in step with
        // the subject.
        var detail = new DocumentDetailViewModel(document, [], _detailServices, requestReload: LoadRows, null, preview: reusable, mode: DocumentDetailMode.ReadOnly);
        // When a new preview was built, the old one has no owner left and is disposed here; a
        // reused preview is the same instance and is kept.
        if (!ReferenceEquals(detail.Preview, _lastPreview))
        {
            _lastPreview?.Dispose(); _lastPreview = detail.Preview;
        }
        Detail = detail;
    }

    partial void OnIsActiveChanged(bool value)
    {
        if (value) LoadRows();
        else DropRows();
    }
}
