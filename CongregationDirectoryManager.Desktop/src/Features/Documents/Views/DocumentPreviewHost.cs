using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Desktop.Features.Documents.Views;

/// <summary>Drives <see cref="DocumentPreviewViewModel"/> from the preview window's scroller: viewport wiring, visible-range tracking, page
/// navigation and zoom shortcuts all live here so the window code-behind stays thin.</summary>
internal sealed class DocumentPreviewHost : IDisposable
{
    private static readonly TimeSpan FlipCooldown = TimeSpan.FromMilliseconds(300);
    private const double EdgeTolerance = 0.5;

    private readonly ScrollViewer _pagesScroll;
    private readonly ItemsControl _pagesHost;
    private readonly ItemsControl _thumbStrip;
    private DocumentPreviewViewModel? _preview;
    private TopLevel? _topLevel;

    /// <summary>Page being viewed before the last viewport / extent change, with its scroll position: lets a preview rebuild keep the reader on the same page.</summary>
    private (int Page, double Fraction)? _anchor;

    /// <summary>When the last wheel-driven page flip happened, so one flick turns a single page.</summary>
    private DateTime _lastFlipUtc;

    /// <summary>Pending "scroll to the bottom" request consumed by the next <see cref="ScrollToPage"/>: set by wheel navigation scrolling up,
    /// so the new page — rendered asynchronously — lands at its end instead of its top.</summary>
    private bool _flipToBottom;

    public DocumentPreviewHost(ScrollViewer pagesScroll, ItemsControl pagesHost, ItemsControl thumbStrip)
    {
        _pagesScroll = pagesScroll;
        _pagesHost = pagesHost;
        _thumbStrip = thumbStrip;

        _pagesScroll.ScrollChanged += OnScrollChanged;
        _pagesScroll.SizeChanged += OnSizeChanged;
        _pagesScroll.AttachedToVisualTree += OnAttachedToVisualTree;
        _pagesScroll.DetachedFromVisualTree += OnDetachedFromVisualTree;
        _pagesScroll.AddHandler(InputElement.PointerWheelChangedEvent, OnPointerWheelChanged, RoutingStrategies.Tunnel);
        _pagesScroll.AddHandler(InputElement.PointerPressedEvent, OnPointerPressed, RoutingStrategies.Tunnel);
        _pagesScroll.AddHandler(InputElement.KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
    }

    /// <summary>Binds the view model — call again with the same view model (or a new one) whenever the document being previewed changes.</summary>
    public void Attach(DocumentPreviewViewModel? preview)
    {
        // Re-attaching the same instance is a no-op, so handlers are never subscribed twice.
        if (ReferenceEquals(_preview, preview))
        {
            return;
        }

        if (_preview is not null)
        {
            _preview.NavigationRequested -= OnNavigationRequested;
            _preview.PropertyChanged -= OnPreviewPropertyChanged;
        }

        _preview = preview;
        // The old anchor refers to the previous document's pages, so it is discarded.
        _anchor = null;

        if (_preview is null)
        {
            return;
        }

        _preview.NavigationRequested += OnNavigationRequested;
        _preview.PropertyChanged += OnPreviewPropertyChanged;
        // The viewport is reported before scrolling, so the new view model can size its pages for
        // the scroller's current area.
        ReportViewport();
        ScrollToPage(_preview.CurrentPage);
    }

    // --- viewport & visibility ---

    private void OnAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        _topLevel = TopLevel.GetTopLevel(_pagesScroll);
        if (_topLevel is not null)
        {
            // The scroller watches for DPI scaling changes to re-report the viewport. The
            // subscription is dropped on detach so the window does not keep this host alive.
            _topLevel.ScalingChanged += OnScalingChanged;
        }

        ReportViewport();
    }

    private void OnDetachedFromVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        if (_topLevel is not null)
        {
            _topLevel.ScalingChanged -= OnScalingChanged;
        }

        _topLevel = null;
    }

    private void OnSizeChanged(object? sender, SizeChangedEventArgs e)
        => ReportViewport();

    private void OnScalingChanged(object? sender, EventArgs e)
        => ReportViewport();

    /// <summary>Feeds the current scroll area and render scaling to the view model.</summary>
    private void ReportViewport()
    {
        if (_preview is null)
        {
            return;
        }

        var viewport = _pagesScroll.Viewport;
        // The viewport is skipped while it has no size, such as before the first layout, so the
        // view model never gets a zero or negative page area.
        if (viewport.Width <= 0 || viewport.Height <= 0)
        {
            return;
        }

        // Usable page area = viewport minus the pages host's margin and one page gap (the vertical gap separating pages).
        var pagesHostMargin = _pagesHost.Margin;
        // A freshly looked-up TopLevel covers calls made before the attach handler has run. 1.0 is
        // the fallback while the scroller is not in a visual tree.
        var scaling = _topLevel?.RenderScaling ?? TopLevel.GetTopLevel(_pagesScroll)?.RenderScaling ?? 1.0;
        _preview.SetViewport(
            viewport.Width - pagesHostMargin.Left - pagesHostMargin.Right,
            viewport.Height - pagesHostMargin.Top - pagesHostMargin.Bottom - PageGap(),
            scaling);
    }

    /// <summary>Vertical gap between pages, read off the rendered pages (their bottom margin) — 0 while none are.</summary>
    private double PageGap()
        => (_pagesHost.ContainerFromIndex(0) as ContentPresenter)?.Child?.Margin.Bottom ?? 0;

    private void OnScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (_preview is null)
        {
            return;
        }

        // content resized, no user scroll → restore the captured anchor (rendering pages shift their pages around)
        if (e.ExtentDelta != default(Vector) && e.OffsetDelta == default(Vector) && _anchor is { } anchor
            && _preview.Layout == DocumentPreviewLayout.Continuous)
        {
            RestoreAnchor(anchor);
        }

        if (e.ExtentDelta != default(Vector))
        {
            ReportViewport();
        }

        ReportVisibleRange();
        // capture after a possible restore, so the reference is the corrected viewport position
        CaptureAnchor();
    }

    /// <summary>Reports the first, last and most-visible rendered pages in the viewport to the view model.</summary>
    private void ReportVisibleRange()
    {
        if (_preview is null || _preview.PageCount == 0)
        {
            return;
        }

        var viewportHeight = _pagesScroll.Viewport.Height;
        if (viewportHeight <= 0)
        {
            return;
        }

        var first = 0;
        var last = 0;
        // most-visible page (largest visible height in the viewport) → the "current" one in the toolbar
        var mostVisible = 0;
        var maxArea = -1.0;
        for (var i = 0; i < _preview.PageCount; i++)
        {
            // Pages without a realised, visible container are skipped, so the range covers
            // rendered pages only.
            if (_pagesHost.ContainerFromIndex(i) is not { IsVisible: true } container)
            {
                continue;
            }

            // top of the page relative to the scroller's viewport
            if (container.TranslatePoint(new Point(0, 0), _pagesScroll) is not { } top)
            {
                continue;
            }

            // Visible height is the page's span clipped to [0, viewportHeight]. Example: top.Y =
            // -100, height 800 and viewport 600 give min(700, 600) - max(-100, 0) = 600.
            var height = Math.Min(top.Y + container.Bounds.Height, viewportHeight) - Math.Max(top.Y, 0);
            if (height <= 0)
            {
                continue;
            }

            var page = i + 1;
            if (first == 0)
            {
                first = page;
            }

            last = page;
            // The comparison is strict, so on a tie the earlier page stays the most visible one.
            if (height > maxArea)
            {
                maxArea = height;
                mostVisible = page;
            }
        }

        // first stays 0 when no page container overlaps the viewport, such as before anything has
        // rendered. In that case nothing is reported, so the view model keeps its last range.
        if (first > 0)
        {
            _preview.ReportVisibleRange(first, last, mostVisible);
        }
    }

    /// <summary>Records which page is being viewed (per its scroll position), to put back if the extent shifts while rendering.</summary>
    private void CaptureAnchor()
    {
        _anchor = null;
        if (_preview is null || _preview.CurrentPage < 1
            || _pagesHost.ContainerFromIndex(_preview.CurrentPage - 1) is not { Bounds.Height: > 0 } container
            || container.TranslatePoint(new Point(0, 0), _pagesScroll) is not { } top)
        {
            return;
        }

        // The fraction is how far the page's top has scrolled above the viewport, as a share of
        // its height. Example: top.Y = -300 on a 1200-high page gives 0.25. A page whose top is
        // still below the viewport top gives a negative value, which is clamped to 0.
        _anchor = (_preview.CurrentPage, Math.Clamp(-top.Y / container.Bounds.Height, 0, 1));
    }

    /// <summary>Scrolls so the anchored page's same spot is at the viewport top — no-op while that page has no container yet.</summary>
    private void RestoreAnchor((int Page, double Fraction) anchor)
    {
        if (_pagesHost.ContainerFromIndex(anchor.Page - 1) is not { } container
            || container.TranslatePoint(new Point(0, 0), _pagesScroll) is not { } top)
        {
            return;
        }

        var targetY = _pagesScroll.Offset.Y + top.Y + (anchor.Fraction * container.Bounds.Height);
        // Clamped at 0 because a page near the document top can put the anchored spot above the
        // start of the extent, and a negative offset is not a valid scroll position.
        _pagesScroll.Offset = new Vector(_pagesScroll.Offset.X, Math.Max(0, targetY));
    }

    // --- navigation ---

    private void OnNavigationRequested(object? sender, int page)
        => ScrollToPage(page);

    private void OnPreviewPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (_preview is null)
        {
            return;
        }

        switch (e.PropertyName)
        {
            case nameof(DocumentPreviewViewModel.CurrentPage):
                ScrollThumbIntoView(_preview.CurrentPage);
                break;
            case nameof(DocumentPreviewViewModel.Layout):
                ScrollToPage(_preview.CurrentPage);
                break;
        }
    }

    /// <summary>Scrolls a page into view — already-laid-out pages right away, pages that haven't been rendered yet once their container
    /// exists (retried on the next layout pass). <see cref="_flipToBottom"/> lands it at its end instead of at its top.</summary>
    private void ScrollToPage(int page)
    {
        if (_preview is null || page < 1)
        {
            return;
        }

        // the flip request is consumed here; the scroll itself runs once layout has settled
        var toBottom = _flipToBottom;
        _flipToBottom = false;
        // Posting at Loaded priority lets the pages lay out first; scrolling immediately would
        // measure against the previous page's extent.
        Dispatcher.UIThread.Post(() => ScrollToPageNow(page, toBottom, true), DispatcherPriority.Loaded);
    }

    private void ScrollToPageNow(int page, bool toBottom, bool retry)
    {
        if (_preview is null || page < 1 || page > _preview.PageCount)
        {
            return;
        }

        if (_preview.Layout == DocumentPreviewLayout.SinglePage)
        {
            // In single-page mode only one page is in the extent, so scrolling to its top or
            // bottom is enough. The Math.Max keeps the offset at 0 when the page is shorter than
            // the viewport.
            var maxBottom = Math.Max(0, _pagesScroll.Extent.Height - _pagesScroll.Viewport.Height);
            _pagesScroll.Offset = new Vector(_pagesScroll.Offset.X, toBottom ? maxBottom : 0);
        }
        else if (_pagesHost.ContainerFromIndex(page - 1) is { } container
            && container.TranslatePoint(new Point(0, 0), _pagesScroll) is { } top)
        {
            // Subtracting the host's top margin puts the page's top edge at the margin, not flush
            // with the viewport, matching where page 1 sits at offset 0.
            var targetY = _pagesScroll.Offset.Y + top.Y - _pagesHost.Margin.Top;
            _pagesScroll.Offset = new Vector(_pagesScroll.Offset.X, Math.Max(0, targetY));
        }
        else if (retry)
        {
            // the page may not have a container yet → retry once, after the next layout pass
            _pagesHost.LayoutUpdated += OnLayoutUpdatedToTargetScroll;
            return;
        }

        ScrollThumbIntoView(page);

        // One-shot retry fired by the next layout pass: lands the scroll on the page's container if it exists by then.
        void OnLayoutUpdatedToTargetScroll(object? s, EventArgs e)
        {
            // Unsubscribe first: LayoutUpdated fires on every pass, and the nested call could
            // otherwise re-enter through this same handler.
            _pagesHost.LayoutUpdated -= OnLayoutUpdatedToTargetScroll;
            ScrollToPageNow(page, toBottom, false);
        }
    }

    /// <summary>Keeps the thumbnail strip aligned with the current page.</summary>
    private void ScrollThumbIntoView(int page)
    {
        if (page < 1)
        {
            return;
        }

        if (_thumbStrip.ContainerFromIndex(page - 1) is not { } container)
        {
            return;
        }

        container.BringIntoView();
    }

    // --- input ---

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // give the scroller keyboard focus on click, so the page-navigation keys work without moving focus explicitly first
        if (!_pagesScroll.IsFocused)
        {
            // Focus() is called only when the scroller isn't already focused, to avoid re-raising
            // focus events on every click.
            _pagesScroll.Focus();
        }
    }

    private void OnPointerWheelChanged(object? sender, PointerWheelEventArgs e)
    {
        if (_preview is null || e.Delta.Y == 0)
        {
            return;
        }

        // Ctrl+wheel is handled in the tunnel phase and marked handled, so it zooms without also
        // scrolling the content.
        if (e.KeyModifiers.HasFlag(KeyModifiers.Control))
        {
            if (e.Delta.Y > 0)
            {
                _preview.ZoomInCommand.Execute(null);
            }
            else
            {
                _preview.ZoomOutCommand.Execute(null);
            }

            e.Handled = true;
            return;
        }

        // in single-page mode, wheeling past the page's end (down) / start (up) flips to the next / previous page (one per flick)
        if (_preview.Layout != DocumentPreviewLayout.SinglePage)
        {
            return;
        }

        var now = DateTime.UtcNow;
        // Wheel events inside the cooldown are swallowed, not passed to the scroller, so the rest
        // of one flick doesn't scroll the freshly flipped page away from its start.
        if (now - _lastFlipUtc < FlipCooldown)
        {
            e.Handled = true;
            return;
        }

        var offset = _pagesScroll.Offset.Y;
        var maxOffset = Math.Max(0, _pagesScroll.Extent.Height - _pagesScroll.Viewport.Height);
        // A negative Delta.Y means wheeling down. EdgeTolerance (0.5) absorbs fractional offsets,
        // so an offset of maxOffset - 0.3 still counts as at the end.
        if (e.Delta.Y < 0 && offset >= maxOffset - EdgeTolerance && _preview.NextPageCommand.CanExecute(null))
        {
            _lastFlipUtc = now;
            _preview.NextPageCommand.Execute(null);
            e.Handled = true;
        }
        else if (e.Delta.Y > 0 && offset <= EdgeTolerance && _preview.PrevPageCommand.CanExecute(null))
        {
            _lastFlipUtc = now;
            // The previous page is opened at its end, so continuing to scroll up reads backwards
            // without a jump to its top.
            _flipToBottom = true;
            _preview.PrevPageCommand.Execute(null);
            e.Handled = true;
        }
    }

    /// <summary>Page Down / Up / Home / End → page navigation, while browsing the document page by page (not continuous scrolling).</summary>
    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (_preview is null || _preview.Layout != DocumentPreviewLayout.SinglePage)
        {
            return;
        }

        switch (e.Key)
        {
            case Key.PageDown:
                _preview.NextPageCommand.Execute(null);
                break;
            case Key.PageUp:
                _preview.PrevPageCommand.Execute(null);
                break;
            case Key.Home:
                _preview.FirstPageCommand.Execute(null);
                break;
            case Key.End:
                _preview.LastPageCommand.Execute(null);
                break;
            default:
                // Any other key is left unhandled, so normal scroller keys such as the arrow keys
                // keep working.
                return;
        }

        e.Handled = true;
    }

    public void Dispose()
    {
        // Attach(null) unsubscribes from the view model before the control handlers are removed.
        Attach(null);
        _pagesScroll.ScrollChanged -= OnScrollChanged;
        _pagesScroll.SizeChanged -= OnSizeChanged;
        _pagesScroll.AttachedToVisualTree -= OnAttachedToVisualTree;
        _pagesScroll.DetachedFromVisualTree -= OnDetachedFromVisualTree;
        _pagesScroll.RemoveHandler(InputElement.PointerWheelChangedEvent, OnPointerWheelChanged);
        _pagesScroll.RemoveHandler(InputElement.PointerPressedEvent, OnPointerPressed);
        _pagesScroll.RemoveHandler(InputElement.KeyDownEvent, OnKeyDown);
        if (_topLevel is not null)
        {
            _topLevel.ScalingChanged -= OnScalingChanged;
        }
    }
}
