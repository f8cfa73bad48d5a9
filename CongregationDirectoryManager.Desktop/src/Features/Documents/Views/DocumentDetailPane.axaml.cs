using System;
using System.ComponentModel;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Threading;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Desktop.Features.Documents.Views;

/// <summary>Side pane showing one document: office preview, indexed text, tabs and meta fields.</summary>
public partial class DocumentDetailPane : UserControl
{
    // Per-page render/zoom logic lives in the host; this view only wires it to the page
    // reel and thumbnail strip.
    private readonly DocumentPreviewHost _previewHost;
    private DocumentDetailViewModel? _detail;

    public DocumentDetailPane()
    {
        InitializeComponent();
        // Created once here, after InitializeComponent has set up the named controls; AttachDetail
        // only re-targets it.
        _previewHost = new DocumentPreviewHost(PagesScroll, PagesHost, ThumbStrip);
        DataContextChanged += (_, _) => AttachDetail(DataContext as DocumentDetailViewModel);
    }

    /// <summary>
    /// Swaps the live detail VM: drops the previous one's property handler, then
    /// re-targets the preview host to the new one's Preview, so handlers do not leak
    /// between documents.
    /// </summary>
    private void AttachDetail(DocumentDetailViewModel? detail)
    {
        // Unhook before replacing so a previous document's changes cannot scroll this pane.
        if (_detail is not null)
            _detail.PropertyChanged -= OnDetailPropertyChanged;
        _detail = detail;
        if (_detail is not null)
            _detail.PropertyChanged += OnDetailPropertyChanged;
        _previewHost.Attach(detail?.Preview);
        ScrollActiveHitIntoView();
    }

    private void OnDetailPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(DocumentDetailViewModel.SelectedTab)
            or nameof(DocumentDetailViewModel.ActiveHitUnit))
            ScrollActiveHitIntoView();
    }

    /// <summary>
    /// A search result should land near its match in whichever renderer the active tab
    /// shows. The item may not be realized yet, so retry once layout catches up.
    /// </summary>
    private void ScrollActiveHitIntoView()
    {
        var detail = _detail;
        // ActiveHitUnit of zero or below means no hit to show; page numbers start at one.
        if (detail is null || detail.ActiveHitUnit <= 0)
            return;
        var unit = detail.Units.FirstOrDefault(u => u.PageNumber == detail.ActiveHitUnit);
        if (unit is null)
            return;
        // Posting at Loaded priority lets a tab switch or new document finish layout before the
        // lookup, so the target host has a chance to be visible and realized.
        Dispatcher.UIThread.Post(() => BringUnitIntoView(unit), DispatcherPriority.Loaded);
    }

    private void BringUnitIntoView(DocumentUnitViewModel unit)
    {
        var host = _detail?.SelectedTab == DocumentDetailTab.Text ? TextUnits : OfficeUnits;
        // A hidden host cannot scroll, so the inactive tab's list is skipped.
        if (host is null || !host.IsEffectivelyVisible)
            return;
        if (host.ContainerFromItem(unit) is { } container)
        {
            container.BringIntoView();
            return;
        }
        // The container is not realized yet; wait for one layout pass instead of scrolling now. If
        // the item still has no container after that pass, nothing scrolls.
        host.LayoutUpdated += OnceLaid;
        void OnceLaid(object? s, EventArgs e)
        {
            // Unsubscribe first so the handler runs only once and does not pile up across repeated
            // hits.
            host.LayoutUpdated -= OnceLaid;
            if (host.ContainerFromItem(unit) is { } c)
                c.BringIntoView();
        }
    }
}
