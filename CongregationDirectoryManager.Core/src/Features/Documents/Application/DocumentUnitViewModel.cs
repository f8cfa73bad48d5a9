/*
 * Represents one page, sheet or slide of a document in the text tab, with an inline editor for its
 * text. The owning detail view model splits the text into highlighted segments through Highlight,
 * grants editing through CanMutate and stores the text through SavePageTextAsync. Every new
 * Segments value is reported back to it through NotifyUnitHitsChanged. Editing runs BeginEditText,
 * then either CancelEditText or SaveEditTextAsync.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>
/// One page (sheet, slide) of the document's text tab: its text highlighted for the active search,
/// where the text came from, and an inline editor for correcting it.
/// </summary>
public sealed partial class DocumentUnitViewModel : ObservableObject
{
    private readonly DocumentDetailViewModel _owner;
    /// <summary>
    /// Holds the current text, which differs from page.Text once an edit is saved; BeginEditText
    /// copies this value, not the original, into the editor.
    /// </summary>
    private string _text;

    public DocumentUnitViewModel(DocumentPage page, DocumentKind kind, DocumentDetailViewModel owner)
    {
        ArgumentNullException.ThrowIfNull(page);
        ArgumentNullException.ThrowIfNull(owner);
        _owner = owner;
        _text = page.Text;
        PageNumber = page.PageNumber;
        Source = page.Source;
        Confidence = page.Confidence;
        // A blank stored label falls back to the unit name and the page number; for example a
        // Spreadsheet page 3 passes "Arkusz" and 3 to the format string.
        LabelText = string.IsNullOrWhiteSpace(page.Label)
            ? string.Format(Strings.DocumentUnitLabelFormat, DocumentKindDisplay.UnitLong(kind), page.PageNumber)
            : page.Label;
        Segments = owner.Highlight(_text);
    }

    public int PageNumber { get; }

    public TextSource Source { get; }

    public int? Confidence { get; }

    public string LabelText { get; }

    public string Heading => LabelText;

    public string SourceLabel => Source switch
    {
        TextSource.Ocr => "OCR",
        TextSource.PdfTextLayer => "warstwa tekstowa PDF",
        TextSource.Extracted => "tekst z pliku",
        _ => "poprawiony ręcznie",
    };

    public bool HasConfidence => Confidence is not null;

    /// <summary>
    /// Only a known confidence below 70 counts as low, so a null confidence gives false.
    /// </summary>
    public bool IsLowConfidence => Confidence is < 70;

    public string ConfidenceLabel => Confidence is { } c ? string.Format(Strings.DocumentConfidenceFormat, c) : "";

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasHits), nameof(HitCountLabel))]
    public partial IReadOnlyList<SnippetSegment> Segments { get; private set; }

    public bool HasHits => Segments.Any(s => s.IsHit);

    public string HitCountLabel => Segments.Count(s => s.IsHit).ToString(System.Globalization.CultureInfo.CurrentCulture);

    [ObservableProperty]
    public partial bool IsActiveHit { get; set; }

    public bool CanEditText => _owner.CanMutate;

    [ObservableProperty]
    public partial bool IsEditingText { get; private set; }

    [ObservableProperty]
    public partial string EditText { get; set; } = "";

    partial void OnSegmentsChanged(IReadOnlyList<SnippetSegment> value) => _owner.NotifyUnitHitsChanged();

    [RelayCommand]
    private void BeginEditText()
    {
        EditText = _text;
        IsEditingText = true;
    }

    [RelayCommand]
    private void CancelEditText() => IsEditingText = false;

    [RelayCommand]
    private async Task SaveEditTextAsync()
    {
        // The local text and the highlights change before the save is awaited, so the view shows
        // the new text at once.
        _text = EditText;
        IsEditingText = false;
        Segments = _owner.Highlight(_text);
        await _owner.SavePageTextAsync(PageNumber, _text);
    }
}
