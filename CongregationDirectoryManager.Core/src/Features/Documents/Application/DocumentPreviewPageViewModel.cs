using System;
using CommunityToolkit.Mvvm;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>
/// A page thumbnail plus its size in points. Display dimensions adapt to the
/// width available, preserving the page's aspect ratio.
/// </summary>
public sealed partial class DocumentPreviewPageViewModel : ObservableObject
{
    /// <summary>
    /// The callback receives only the page number. Navigation belongs to whoever built this page,
    /// so the command holds no reference back to the list.
    /// </summary>
    private readonly Action<int> _goToPage;

    /// <summary>
    /// Internal, so only code in this assembly creates pages and supplies the navigation callback.
    /// </summary>
    internal DocumentPreviewPageViewModel(int pageNumber, DocumentPageSize size, Action<int> goToPage)
    {
        PageNumber = pageNumber;
        Size = size;
        _goToPage = goToPage;
    }

    public int PageNumber { get; }

    [ObservableProperty]
    public partial DocumentPageSize Size { get; internal set; }

    /// <summary>Pixel width the current preview was decoded at; the client
    /// re-renders when space is available for more. Not bound.</summary>
    internal int RenderedPixelWidth { get; set; }

    /// <summary>Pixel width at which a render last came back blank; suppresses
    /// retries unless space allows materially more. Not bound.</summary>
    internal int FailedPixelWidth { get; set; }

    /// <summary>Set when the page thumbnail itself failed to render; the
    /// preview carries a repair hint. Not bound.</summary>
    internal bool ThumbnailFailed { get; set; }

    /// <summary>Display width in pixels (DPI-adjusted at render time).</summary>
    [ObservableProperty]
    public partial double DisplayWidth { get; internal set; }

    /// <summary>Display height in pixels, derived from the aspect ratio.</summary>
    [ObservableProperty]
    public partial double DisplayHeight { get; internal set; }

    /// <summary>PNG thumbnail of the whole page, once rendered.</summary>
    [ObservableProperty]
    public partial byte[]? ImageBytes { get; internal set; }

    /// <summary>PNG crop of the located fields, when search hits this page.</summary>
    [ObservableProperty]
    public partial byte[]? ThumbnailBytes { get; internal set; }

    /// <summary>True for the page currently open in the reader.</summary>
    [ObservableProperty]
    public partial bool IsCurrent { get; internal set; }

    /// <summary>
    /// Starts as true, so a new page is shown until it is explicitly hidden.
    /// </summary>
    [ObservableProperty]
    public partial bool IsShown { get; internal set; } = true;

    /// <summary>True when search hits this page; the panel then shows the
    /// matching crop instead of the whole page.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Tooltip))]
    public partial bool HasHits { get; internal set; }

    /// <summary>Best OCR match confidence on this page (0–100); null when
    /// OCR was not used.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasConfidence))]
    [NotifyPropertyChangedFor(nameof(IsLowConfidence))]
    [NotifyPropertyChangedFor(nameof(ConfidenceText))]
    public partial int? Confidence { get; internal set; }

    /// <summary>
    /// Null never counts as low confidence, since the "is &lt; 70" pattern fails on null; a value
    /// of 69 is low and a value of 70 is not.
    /// </summary>
    public bool IsLowConfidence => Confidence is < 70;

    public bool HasConfidence => Confidence is not null;

    /// <summary>
    /// Falls back to an empty string rather than null, so pages without a confidence value still
    /// give a bindable string.
    /// </summary>
    public string ConfidenceText => Confidence is { } value
        ? string.Format(Strings.DocumentConfidenceFormat, value)
        : "";

    /// <summary>
    /// Re-raised whenever HasHits changes. The format string is chosen by HasHits, and both formats
    /// take the page number as their only argument.
    /// </summary>
    public string Tooltip => string.Format(
        HasHits ? Strings.DocumentPreviewPageHitTooltipFormat : Strings.DocumentPreviewPageTooltipFormat,
        PageNumber);

    /// <summary>
    /// Generates a GoToCommand that always passes this page's own number, for example 3 for page 3.
    /// </summary>
    [RelayCommand]
    private void GoTo() => _goToPage(PageNumber);
}
