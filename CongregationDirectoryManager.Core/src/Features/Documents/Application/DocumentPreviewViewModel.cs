using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>
/// The pdf.js-style document preview: continuous and single-page layouts, fit-width / fit-page /
/// custom zoom with a 50–400 % ladder, a +/− step cycle with an overlaid page indicator, page
/// navigation, and lazy thumbnail-pane pages, all backed by renditions from
/// <see cref="IDocumentPageRenderer"/>.
///
/// This is the single source of truth for viewport geometry — the view only calls
/// <see cref="SetViewport"/> (measured size + render scaling) and
/// <see cref="ReportVisibleRange"/> (what scrolled into view). Zoom changes the pages'
/// <i>display</i> size immediately (the last rendition scaled until the crisp one lands, never
/// blank); a debounced worker then renders needed pages at display × scale for the visible
/// window ± one page, nearest first. Pages out of the window release their renditions back to
/// the placeholder state. Layout and zoom are remembered across sessions.
/// </summary>
public sealed partial class DocumentPreviewViewModel : ObservableObject, IDisposable
{
    public const int MinZoomPercent = 50;
    public const int MaxZoomPercent = 400;

    /// <summary>The zoom steps (−/+ cycle): a ladder, not free range, so "125 %" is
    /// always a stable target — and a rendition requested for it stays reusable.</summary>
    public static readonly IReadOnlyList<int> ZoomLadder =
        new[] { 50, 67, 75, 90, 100, 110, 125, 150, 175, 200, 250, 300, 400 };

    /// <summary>Render widths are clamped to [MinRenderPixelWidth, MaxRenderPixelWidth].</summary>
    internal const int MinRenderPixelWidth = 200;
    internal const int MaxRenderPixelWidth = 2_200;
    /// <summary>A rendition may be this far off the needed width before it reads as
    /// stale — mild zoom rides the last rendition scaled.</summary>
    internal const double RenderTolerance = 0.10;
    internal const int ThumbnailTileWidth = 56;
    internal const int ThumbnailOversampling = 2;
    /// <summary>96 dpi reference: 1 pt = 1 / 72 inch = 4 / 3 of a device-independent unit.</summary>
    private const double DipsPerPoint = 96.0 / 72.0;
    private const double ViewportDeadBand = 0.5;

    /// <summary>A4 placeholder size for pages before their real size is known.</summary>
    internal static readonly DocumentPageSize PlaceholderSize = new(595, 842);

    private readonly Document _document;
    private readonly IDocumentPageRenderer _renderer;
    private readonly ISettingsStore _settings;
    private readonly CancellationTokenSource _cts = new();
    private readonly bool _loadingPreferences;
    private double _viewportWidth;
    private double _viewportHeight;
    private double _renderScaling = 1.0;
    private bool _sizesLoaded;
    private bool _renderRequested;
    private bool _renderLoopRunning;
    private TimeSpan _pendingDelay;
    private int _firstVisible = 1;
    private int _lastVisible = 1;

    /// <summary>One model per page — the larger of the document's page count and its page
    /// rows. Each is displayed as a positional page number.</summary>
    public ObservableCollection<DocumentPreviewPageViewModel> Pages { get; } = [];

    /// <summary>Debounce window for the resize/zoom batches — scrolls never wait. Public and
    /// settable so tests can collapse it to zero.</summary>
    public TimeSpan RenderDebounce { get; set; } = TimeSpan.FromMilliseconds(200);

    /// <summary>Completes when the current batch's renders have all landed (or been
    /// superseded and finished). Production draining just lets it run; tests await it.</summary>
    public Task PendingRender { get; private set; } = Task.CompletedTask;

    public DocumentPreviewViewModel(Document document, IDocumentPageRenderer renderer, ISettingsStore settings)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(renderer);
        ArgumentNullException.ThrowIfNull(settings);
        _document = document;
        _renderer = renderer;
        _settings = settings;

        // Takes the larger count, so a document whose page rows outnumber PageCount (or the
        // reverse) still gets a model for every page.
        var count = Math.Max(document.PageCount, document.Pages.Count);
        for (var n = 1; n <= count; n++)
        {
            Pages.Add(new DocumentPreviewPageViewModel(n, PlaceholderSize, GoToPage));
        }
        PageCount = Pages.Count;

        // Restore remembered layout, zoom mode/percent and thumbnails without writing back.
        _loadingPreferences = true;
        Layout = settings.Get(AppSettingKeys.DocumentsPreviewLayout);
        ZoomMode = settings.Get(AppSettingKeys.DocumentsPreviewZoomMode);
        // OnZoomPercentChanged still clamps a stored value outside 50–400 here, even while
        // loading.
        ZoomPercent = settings.Get(AppSettingKeys.DocumentsPreviewZoomPercent);
        ShowThumbnails = settings.Get(AppSettingKeys.DocumentsPreviewThumbnails);
        _loadingPreferences = false;

        // With no pages, CurrentPage stays 0 and CurrentItem is null. The indicator then reads
        // page 0 of 0.
        if (PageCount > 0)
        {
            CurrentPage = 1;
        }

        ApplyLayout();
        ScheduleRender(TimeSpan.Zero);
    }

    /// <summary>Identity of the document being previewed.</summary>
    public int DocumentId => _document.Id;

    [ObservableProperty]
    public partial int PageCount { get; private set; }

    [ObservableProperty]
    public partial int CurrentPage { get; private set; }

    /// <summary>
    /// This is null when CurrentPage is 0, which only happens for an empty document.
    /// </summary>
    public DocumentPreviewPageViewModel? CurrentItem =>
        Pages.FirstOrDefault(p => p.PageNumber == CurrentPage);

    public string PageOfText => string.Format(Strings.DocumentPageOfFormat, CurrentPage, PageCount);

    public string CurrentConfidenceText => CurrentItem?.ConfidenceText ?? "";

    public bool CurrentConfidenceIsLow => CurrentItem?.IsLowConfidence ?? false;

    [ObservableProperty]
    public partial DocumentPreviewLayout Layout { get; set; }

    public bool IsContinuous
    {
        get => Layout == DocumentPreviewLayout.Continuous;
        set { if (value) Layout = DocumentPreviewLayout.Continuous; }
    }

    public bool IsSinglePage
    {
        get => Layout == DocumentPreviewLayout.SinglePage;
        set { if (value) Layout = DocumentPreviewLayout.SinglePage; }
    }

    [ObservableProperty]
    public partial DocumentPreviewZoomMode ZoomMode { get; set; }

    public bool IsFitWidth
    {
        get => ZoomMode == DocumentPreviewZoomMode.FitWidth;
        set { if (value) ZoomMode = DocumentPreviewZoomMode.FitWidth; }
    }

    public bool IsFitPage
    {
        get => ZoomMode == DocumentPreviewZoomMode.FitPage;
        set { if (value) ZoomMode = DocumentPreviewZoomMode.FitPage; }
    }

    public bool IsCustomZoom => ZoomMode == DocumentPreviewZoomMode.Custom;

    [ObservableProperty]
    public partial int ZoomPercent { get; set; } = 100;

    /// <summary>The displayed zoom: the custom percent, or — in fit modes — the current
    /// page's display width relative to its natural 100 % width.</summary>
    public int EffectivePercent
    {
        get
        {
            if (ZoomMode == DocumentPreviewZoomMode.Custom)
            {
                return ZoomPercent;
            }
            var page = CurrentItem ?? Pages.FirstOrDefault();
            if (page is null || page.DisplayWidth <= 0)
            {
                return ZoomPercent;
            }
            // In fit modes this measures against the 96-dpi width. An A4 page shown 793.3 DIP wide
            // reports 100 %.
            return (int)Math.Round(page.DisplayWidth / NaturalWidth(page) * 100.0);
        }
    }

    public string ZoomText => string.Format(Strings.DocumentPreviewZoomFormat, EffectivePercent);

    [ObservableProperty]
    public partial bool ShowThumbnails { get; set; } = true;

    /// <summary>Raised when <see cref="GoToPage"/> is called — the view scrolls its scroller.</summary>
    public event EventHandler<int>? NavigationRequested;

    // -- measurement + rendering -------------------------------------------

    /// <summary>
    /// Called by the view on first layout and whenever the viewport or the display's render
    /// scaling changes. Zoom changes the displayed sizes immediately; a deferred batch then
    /// renders exactly what the new viewport needs.
    /// </summary>
    public void SetViewport(double width, double height, double renderScaling)
    {
        if (width <= 0 || height <= 0)
        {
            return;
        }
        if (renderScaling <= 0)
        {
            renderScaling = 1.0;
        }
        // Sub-DIP jitter from the view's measure passes would otherwise relayout and reschedule a
        // render on every pass. A change is ignored unless width or height moves by at least
        // ViewportDeadBand, or render scaling moves by at least 0.001.
        if (Math.Abs(width - _viewportWidth) < ViewportDeadBand
            && Math.Abs(height - _viewportHeight) < ViewportDeadBand
            && Math.Abs(renderScaling - _renderScaling) < 0.001)
        {
            return;
        }

        // The first measurement renders at once, so the preview never sits blank waiting out the
        // debounce. Later resizes wait for RenderDebounce.
        var firstLayout = _viewportWidth <= 0;
        _viewportWidth = width;
        _viewportHeight = height;
        _renderScaling = renderScaling;
        ApplyLayout();
        ScheduleRender(firstLayout ? TimeSpan.Zero : RenderDebounce);
    }

    /// <summary>
    /// Called by the view after each layout pass with the range of pages in view, plus which
    /// page owns the most of the viewport. Narrowing the window lets the worker release
    /// renditions that scrolled out of view.
    /// </summary>
    public void ReportVisibleRange(int firstPage, int lastPage, int dominantPage)
    {
        if (PageCount == 0)
        {
            return;
        }

        // Out-of-range reports from the view are clamped. The last page is held at or after the
        // first, so the window is never inverted.
        _firstVisible = Math.Clamp(firstPage, 1, PageCount);
        _lastVisible = Math.Clamp(lastPage, _firstVisible, PageCount);

        var dominant = Math.Clamp(dominantPage, 1, PageCount);
        // Setting CurrentPage only on change avoids a burst of notifications and command refreshes
        // on every layout pass.
        if (dominant != CurrentPage)
        {
            CurrentPage = dominant;
        }

        ScheduleRender(TimeSpan.Zero);
    }

    /// <summary>Immediate navigation — the view scrolls; the render window follows on
    /// the next layout report.</summary>
    public void GoToPage(int page)
    {
        if (page < 1 || page > PageCount)
        {
            return;
        }
        // The window collapses onto the target page so the worker renders it before the view
        // reports the scrolled range.
        _firstVisible = page;
        _lastVisible = page;
        CurrentPage = page;
        NavigationRequested?.Invoke(this, page);
        ScheduleRender(TimeSpan.Zero);
    }

    /// <summary>
    /// Attaches the document's own pages for richer per-page info: the confidence line under
    /// the page indicator. A page without a match gets no confidence.
    /// </summary>
    public void AttachPages(IReadOnlyList<DocumentPage> pages)
    {
        ArgumentNullException.ThrowIfNull(pages);
        foreach (var page in Pages)
        {
            page.Confidence = pages.FirstOrDefault(p => p.PageNumber == page.PageNumber)?.Confidence;
        }
        NotifyCurrentPageDetails();
    }

    /// <summary>Search results referring to this preview's pages; matching pages get a
    /// badge.</summary>
    public void MarkHits(IEnumerable<int> pageNumbers)
    {
        ArgumentNullException.ThrowIfNull(pageNumbers);
        // Duplicates collapse in the set. Pages not listed have their badge cleared, so each call
        // replaces the previous hits.
        var hits = pageNumbers.ToHashSet();
        foreach (var page in Pages)
        {
            page.HasHits = hits.Contains(page.PageNumber);
        }
    }

    // -- commands / zoom ----------------------------------------------------

    [RelayCommand(CanExecute = nameof(CanGoPrev))]
    private void PrevPage() => GoToPage(CurrentPage - 1);
    private bool CanGoPrev => CurrentPage > 1;

    [RelayCommand(CanExecute = nameof(CanGoNext))]
    private void NextPage() => GoToPage(CurrentPage + 1);
    private bool CanGoNext => CurrentPage < PageCount;

    [RelayCommand]
    private void FirstPage() => GoToPage(1);

    [RelayCommand]
    private void LastPage() => GoToPage(PageCount);

    [RelayCommand]
    private void ZoomIn()
    {
        // FirstOrDefault yields 0 when nothing on the ladder is higher. Since 0 is not a step, the
        // check below turns that into no-op at 400 %. In a fit mode showing 130 %, this steps to
        // 150 %, and ZoomOut steps to 125 %.
        var next = ZoomLadder.FirstOrDefault(z => z > EffectivePercent);
        if (next > 0)
        {
            SetCustomZoom(next);
        }
    }

    [RelayCommand]
    private void ZoomOut()
    {
        // LastOrDefault yields 0 below 50 %, so zooming out at the bottom does nothing.
        var next = ZoomLadder.LastOrDefault(z => z < EffectivePercent);
        if (next > 0)
        {
            SetCustomZoom(next);
        }
    }

    private void SetCustomZoom(int percent)
    {
        // The percent must be set before the mode. If the mode is already Custom, the percent
        // change relayouts. If the mode flips, OnZoomModeChanged relayouts using the new percent.
        // Either way there is exactly one layout.
        ZoomPercent = percent; // notifies once, whether or not the mode flips
        ZoomMode = DocumentPreviewZoomMode.Custom;
    }

    [RelayCommand]
    private void ToggleThumbnails() => ShowThumbnails = !ShowThumbnails;

    private void Persist<T>(SettingDefinition<T> definition, T value)
    {
        if (!_loadingPreferences)
        {
            _settings.Set(definition, value);
        }
    }

    private void NotifyCurrentPageDetails()
    {
        OnPropertyChanged(nameof(CurrentItem));
        OnPropertyChanged(nameof(PageOfText));
        OnPropertyChanged(nameof(CurrentConfidenceText));
        OnPropertyChanged(nameof(CurrentConfidenceIsLow));
        OnPropertyChanged(nameof(EffectivePercent));
        OnPropertyChanged(nameof(ZoomText));
    }

    // -- internals -----------------------------------------------------------

    /// <summary>96-dpi display width at 100 % — the anchor a custom % scales from, and in
    /// fit modes what ZoomText reports.</summary>
    private static double NaturalWidth(DocumentPreviewPageViewModel page) =>
        page.Size.WidthPt * DipsPerPoint;

    private static double NaturalHeight(DocumentPreviewPageViewModel page) =>
        page.Size.HeightPt * DipsPerPoint;

    /// <summary>The display-size computation: one pass over all pages.</summary>
    private void ApplyLayout()
    {
        foreach (var page in Pages)
        {
            var naturalWidth = NaturalWidth(page);
            var naturalHeight = NaturalHeight(page);
            double width;
            switch (ZoomMode)
            {
                case DocumentPreviewZoomMode.FitWidth when _viewportWidth > 0:
                    width = _viewportWidth;
                    break;
                case DocumentPreviewZoomMode.FitPage when _viewportWidth > 0 && _viewportHeight > 0:
                    // The smaller of the two ratios makes the whole page fit. For an 800 × 600
                    // viewport and an A4 page (about 793 × 1123 DIP), the ratios are 1.008 and
                    // 0.534. The width becomes about 424.
                    width = naturalWidth * Math.Min(_viewportWidth / naturalWidth, _viewportHeight / naturalHeight);
                    break;
                case DocumentPreviewZoomMode.Custom:
                    width = naturalWidth * ZoomPercent / 100.0;
                    break;
                default:
                    // This also covers FitWidth and FitPage before SetViewport has supplied a
                    // size.
                    width = naturalWidth; // 100 % until the first measurement lands
                    break;
            }

            page.DisplayWidth = Math.Round(width, 1);
            // Height is derived from width so the page keeps its aspect ratio in every mode.
            page.DisplayHeight = Math.Round(width * naturalHeight / naturalWidth, 1);
            page.IsShown = Layout == DocumentPreviewLayout.Continuous || page.PageNumber == CurrentPage;
        }

        OnPropertyChanged(nameof(EffectivePercent));
        OnPropertyChanged(nameof(ZoomText));
    }

    /// <summary>
    /// Continuous keeps the last-known visible range ± 1 page. Single-page renders
    /// the current page ± 1.
    /// </summary>
    private (int First, int Last) RenderWindow()
    {
        if (PageCount == 0)
        {
            // An empty range (first greater than last) matches no page. Eviction then clears
            // everything and rendering finds nothing to do.
            return (1, 0);
        }
        int first, last;
        if (Layout != DocumentPreviewLayout.Continuous)
        {
            first = last = CurrentPage;
        }
        else
        {
            (first, last) = (_firstVisible, _lastVisible);
        }
        // One page of lookahead on each side, clamped to the document. With pages 4–6 visible out
        // of 10, pages 3–7 are rendered.
        return (Math.Max(1, first - 1), Math.Min(PageCount, last + 1));
    }

    /// <summary>
    /// For example, a page displayed 1000 DIP wide at scaling 1.5 needs 1500 px. At scaling 2.5 it
    /// would need 2500 px but is capped at 2200.
    /// </summary>
    private int NeededPixelWidth(DocumentPreviewPageViewModel page) =>
        // When _renderScaling changes with SetViewport (display change), needed widths change
        // and the next render pass re-renders them.
        Math.Clamp(
            (int)Math.Round(page.DisplayWidth * _renderScaling),
            MinRenderPixelWidth,
            MaxRenderPixelWidth);

    /// <summary>
    /// At scaling 1.5 this is 56 × 2 × 1.5 = 168 px, independent of zoom.
    /// </summary>
    private int ThumbnailPixelWidth => (int)Math.Round(ThumbnailTileWidth * ThumbnailOversampling * _renderScaling);

    /// <summary>
    /// With 1000 px needed, a 920 px rendition is within 10 % and is kept. An 880 px one is
    /// re-rendered.
    /// </summary>
    private static bool NeedsRender(DocumentPreviewPageViewModel page, int neededWidth) =>
        page.FailedPixelWidth != neededWidth // a failure at this width is not retried
        && (page.ImageBytes is null
            || Math.Abs(page.RenderedPixelWidth - neededWidth) > neededWidth * RenderTolerance);

    private void ScheduleRender(TimeSpan delay)
    {
        // After Dispose no new render loop is started.
        if (_cts.IsCancellationRequested)
        {
            return;
        }
        _renderRequested = true;
        // Keep the longest pending delay: a debounced viewport request and an immediate
        // navigation report can arrive together, and the later one must not strip the
        // other's debounce.
        if (delay > _pendingDelay)
        {
            _pendingDelay = delay;
        }
        // A running loop picks up _renderRequested and _pendingDelay itself, so only one loop
        // exists at a time.
        if (_renderLoopRunning)
        {
            return;
        }
        _renderLoopRunning = true;
        PendingRender = RunRenderLoopAsync();
    }

    /// <summary>
    /// The single render worker: loads the real page sizes once, then, after the pending debounce,
    /// drops renditions outside the window and fills the next needed page (or thumbnail) one at a
    /// time until the batch settles or a newer request restarts it.
    /// </summary>
    private async Task RunRenderLoopAsync()
    {
        try
        {
            if (!_sizesLoaded)
            {
                _sizesLoaded = true;
                var sizes = await _renderer.GetPageSizesAsync(_document, _cts.Token);
                for (var i = 0; i < sizes.Count && i < Pages.Count; i++)
                {
                    Pages[i].Size = sizes[i];
                }
                ApplyLayout();
            }

            while (_renderRequested && !_cts.IsCancellationRequested)
            {
                var delay = _pendingDelay;
                _renderRequested = false;
                _pendingDelay = TimeSpan.Zero;
                if (delay > TimeSpan.Zero)
                {
                    await Task.Delay(delay, _cts.Token);
                }
                EvictOutsideWindow();
                while (!_renderRequested && !_cts.IsCancellationRequested && NextRenderItem() is { } item)
                {
                    var bytes = await _renderer.RenderPageAsync(_document, item.Page.PageNumber, item.PixelWidth, _cts.Token);
                    ApplyRender(item, bytes);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Disposed while rendering: nothing is left to update.
        }
        finally
        {
            _renderLoopRunning = false;
        }
    }

    private void EvictOutsideWindow()
    {
        var (first, last) = RenderWindow();
        foreach (var page in Pages)
        {
            if (page.PageNumber < first || page.PageNumber > last)
            {
                if (page.ImageBytes is not null)
                {
                    page.ImageBytes = null;
                    page.RenderedPixelWidth = 0;
                }
            }
        }
    }

    /// <summary>Picks the next rendition to fill: pages in the window needing a render before
    /// thumbnails; among each, nearest the current page. <c>null</c> = batch settled.</summary>
    private RenderItem? NextRenderItem()
    {
        if (_viewportWidth <= 0 || PageCount == 0)
        {
            return null;
        }

        var (first, last) = RenderWindow();
        RenderItem? best = null;
        int bestDistance = int.MaxValue;

        foreach (var page in Pages)
        {
            if (page.PageNumber < first || page.PageNumber > last)
            {
                continue;
            }
            var needed = NeededPixelWidth(page);
            if (!NeedsRender(page, needed))
            {
                continue;
            }
            var distance = Math.Abs(page.PageNumber - CurrentPage);
            // Strict comparison means that of two pages equally near, the lower page number wins.
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = new RenderItem(page, needed, IsThumbnail: false);
            }
        }
        // Thumbnails are only considered once no page in the window needs work. bestDistance is
        // still int.MaxValue at that point. Thumbnails are not limited to the render window.
        if (best is not null || !ShowThumbnails)
        {
            return best;
        }

        var thumb = ThumbnailPixelWidth;
        foreach (var page in Pages)
        {
            // A failed thumbnail is never retried for this page.
            if (page.ThumbnailBytes is not null || page.ThumbnailFailed)
            {
                continue;
            }
            var distance = Math.Abs(page.PageNumber - CurrentPage);
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = new RenderItem(page, thumb, IsThumbnail: true);
            }
        }
        return best;
    }

    private void ApplyRender(RenderItem item, byte[]? bytes)
    {
        var page = item.Page;
        if (item.IsThumbnail)
        {
            if (bytes is null)
            {
                page.ThumbnailFailed = true;
            }
            else
            {
                page.ThumbnailBytes = bytes;
            }
            return;
        }

        if (bytes is null)
        {
            page.FailedPixelWidth = item.PixelWidth; // retried only once the needed width changes
            return;
        }
        // Still wanted at a comparable width? Otherwise discard.
        var (first, last) = RenderWindow();
        var inWindow = page.PageNumber >= first && page.PageNumber <= last;
        var neededWidth = NeededPixelWidth(page);
        var comparable = Math.Abs(item.PixelWidth - neededWidth) <= neededWidth * RenderTolerance;
        // A rendition that left the window is dropped. One whose width is now off is still taken
        // when the page has nothing, because a scaled image beats the placeholder.
        if (!inWindow || (!comparable && page.ImageBytes is not null))
        {
            return;
        }
        page.ImageBytes = bytes;
        page.RenderedPixelWidth = item.PixelWidth;
    }

    public void Dispose()
    {
        // Repeat calls return here, since cancellation has already been requested.
        if (_cts.IsCancellationRequested)
        {
            return;
        }
        _cts.Cancel();

        // Release rendered pages for early GC and clear UI bindings immediately.
        foreach (var page in Pages)
        {
            page.ImageBytes = null;
            page.ThumbnailBytes = null;
        }

        _cts.Dispose();
    }

    private readonly record struct RenderItem(DocumentPreviewPageViewModel Page, int PixelWidth, bool IsThumbnail);

    partial void OnCurrentPageChanged(int value)
    {
        foreach (var page in Pages)
        {
            page.IsCurrent = page.PageNumber == value;
            // Single-page shows exactly one page, so the show-set follows the current page.
            if (Layout == DocumentPreviewLayout.SinglePage)
            {
                // In continuous layout IsShown stays true for every page, as ApplyLayout set it.
                page.IsShown = page.IsCurrent;
            }
        }
        NotifyCurrentPageDetails();
        PrevPageCommand.NotifyCanExecuteChanged();
        NextPageCommand.NotifyCanExecuteChanged();
    }

    partial void OnLayoutChanged(DocumentPreviewLayout value)
    {
        Persist(AppSettingKeys.DocumentsPreviewLayout, value);
        OnPropertyChanged(nameof(IsContinuous));
        OnPropertyChanged(nameof(IsSinglePage));
        // Single-page collapses the visible range onto the current page, so the render window
        // becomes the current page ± 1.
        if (value == DocumentPreviewLayout.SinglePage)
        {
            _firstVisible = CurrentPage;
            _lastVisible = CurrentPage;
        }
        ApplyLayout();
        ScheduleRender(TimeSpan.Zero);
    }

    partial void OnZoomModeChanged(DocumentPreviewZoomMode value)
    {
        Persist(AppSettingKeys.DocumentsPreviewZoomMode, value);
        OnPropertyChanged(nameof(IsFitWidth));
        OnPropertyChanged(nameof(IsFitPage));
        OnPropertyChanged(nameof(IsCustomZoom));
        ApplyLayout();
        // Fit-mode switches are debounced like resizes. Display sizes have already changed above.
        ScheduleRender(RenderDebounce);
    }

    partial void OnZoomPercentChanged(int value)
    {
        // Reassigning re-enters this hook with the clamped value, which is persisted and applied
        // there. Returning avoids doing it twice.
        if (value < MinZoomPercent)
        {
            ZoomPercent = MinZoomPercent;
            return;
        }
        if (value > MaxZoomPercent)
        {
            ZoomPercent = MaxZoomPercent;
            return;
        }
        Persist(AppSettingKeys.DocumentsPreviewZoomPercent, value);
        // In fit modes the percent is remembered but does not affect layout until Custom is
        // selected.
        if (ZoomMode == DocumentPreviewZoomMode.Custom)
        {
            ApplyLayout();
            ScheduleRender(RenderDebounce);
        }
    }

    partial void OnShowThumbnailsChanged(bool value)
    {
        Persist(AppSettingKeys.DocumentsPreviewThumbnails, value);
        // Thumbnails are cheap; show them immediately rather than after the debounce.
        if (value)
        {
            ScheduleRender(TimeSpan.Zero);
        }
    }
}
