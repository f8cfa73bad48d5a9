using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>
/// A single queued source file awaiting an import. Display values are
/// snapshotted at construction so scrolling the queue never touches the
/// file system. The title is editable per item; everything else is fixed.
/// </summary>
public sealed partial class AddDocumentFileViewModel : ObservableObject
{
    private readonly Action<AddDocumentFileViewModel> _onRemove;

    public AddDocumentFileViewModel(string sourcePath, Action<AddDocumentFileViewModel> onRemove)
    {
        ArgumentNullException.ThrowIfNull(sourcePath);
        ArgumentNullException.ThrowIfNull(onRemove);

        _onRemove = onRemove;
        SourcePath = sourcePath;
        Name = Path.GetFileName(sourcePath);

        // Unsupported files still queue. Their Kind stays Pdf, so read Kind only when IsSupported
        // is true.
        IsSupported = SupportedDocumentFormats.TryGetKind(Name, out var kind);
        Kind = kind;

        // "Minutes.docx" gets the default title "Minutes". No handler can be attached yet, so this
        // assignment raises TitleChanged to nobody.
        Title = Path.GetFileNameWithoutExtension(Name);

        // The size is read once. A missing or unreadable file shows as "0 KB" instead of failing
        // construction.
        var bytes = SafeFileSize(sourcePath);
        SizeText = FormatSize(bytes);
    }

    public string SourcePath { get; }

    public string Name { get; }

    /// <summary>False when the file's extension is not a supported upload format.</summary>
    public bool IsSupported { get; }

    public DocumentKind Kind { get; }

    public AppIcon KindIcon => IsSupported ? DocumentKindDisplay.Icon(Kind) : AppIcon.Prohibited;

    /// <summary>
    /// True only for formats that actually paginate during import. Drives
    /// the per-item Pages hint and the review-action enablement in the view.
    /// </summary>
    public bool IsPaged => IsSupported && DocumentKindDisplay.IsPaged(Kind);

    public string SizeText { get; }

    /// <summary>Fingerprint from import preview; the worker reads the bytes regardless.</summary>
    public string? Sha256 { get; set; }

    [ObservableProperty]
    public partial string Title { get; set; }

    public event EventHandler? TitleChanged;

    partial void OnTitleChanged(string value) => TitleChanged?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// The item never removes itself; the owner's callback does the removal.
    /// </summary>
    [RelayCommand]
    private void Remove() => _onRemove(this);

    private static long SafeFileSize(string path)
    {
        try
        {
            return new FileInfo(path).Length;
        }
        catch
        {
            return 0;
        }
    }

    private static string FormatSize(long bytes)
    {
        // 300 bytes rounds to 0 but is raised to "1 KB". 1,536 bytes shows "2 KB". 5,242,880 bytes
        // shows "5.0 MB". The separator follows the current culture.
        var kb = bytes / 1024.0;
        if (kb < 1024)
            return $"{Math.Max((long)Math.Round(kb), bytes > 0 ? 1L : 0L)} KB";

        return $"{kb / 1024.0:0.0} MB";
    }
}
