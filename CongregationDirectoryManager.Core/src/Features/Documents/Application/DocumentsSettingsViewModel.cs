using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>
/// Backs the "Dokumenty" category of the Settings view: the OCR language, the
/// "keep the original by default" switch, reading-the-store status plus the full-text-index maintenance,
/// and the default document tab.
/// </summary>
public sealed partial class DocumentsSettingsViewModel : ObservableObject
{
    private readonly ISettingsStore _settings;
    private readonly IDocumentService _documents;
    private readonly IDocumentFileStore _fileStore;
    private readonly IDocumentSearchIndex _searchIndex;
    private readonly IOcrAvailability _ocr;
    private readonly IDialogService _dialogService;
    private bool _loading;

    /// <summary>Initialises the view model.</summary>
    public DocumentsSettingsViewModel(
        ISettingsStore settings,
        IDocumentService documents,
        IDocumentFileStore fileStore,
        IDocumentSearchIndex searchIndex,
        IOcrAvailability ocr,
        IDialogService dialogService)
    {
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(documents);
        ArgumentNullException.ThrowIfNull(fileStore);
        ArgumentNullException.ThrowIfNull(searchIndex);
        ArgumentNullException.ThrowIfNull(ocr);
        ArgumentNullException.ThrowIfNull(dialogService);
        _settings = settings;
        _documents = documents;
        _fileStore = fileStore;
        _searchIndex = searchIndex;
        _ocr = ocr;
        _dialogService = dialogService;

        OcrLanguageOptions =
        [
            new("pol", Strings.DocumentsOcrLangPolish),
            new("pol+eng", Strings.DocumentsOcrLangPolishEnglish),
        ];

        // While loading, the change handlers skip writing back, so reading the stored values never
        // re-saves them; this flag must be cleared before the constructor returns or later user
        // edits would not persist.
        _loading = true;
        string stored = settings.Get<string>(AppSettingKeys.DocumentsOcrLanguage) ?? "pol";
        // A stored code that is no longer offered falls back to the first option ("pol") rather
        // than leaving the combo empty.
        OcrLanguage = OcrLanguageOptions.FirstOrDefault(o => o.Value == stored) ?? OcrLanguageOptions[0];
        KeepOriginalDefault = settings.Get<bool>(AppSettingKeys.DocumentsKeepOriginalDefault);
        DefaultDetailTab = settings.Get<DocumentDetailTab>(AppSettingKeys.DocumentsDefaultDetailTab);
        _loading = false;

        StorePath = ConfigPaths.DocumentsDirectory;
    }

    /// <summary>The OCR languages offered.</summary>
    public IReadOnlyList<OcrLanguageOption> OcrLanguageOptions { get; }

    /// <summary>The OCR language in use.</summary>
    [ObservableProperty]
    public partial OcrLanguageOption OcrLanguage { get; set; }

    /// <summary>Whether the original file is kept by default.</summary>
    [ObservableProperty]
    public partial bool KeepOriginalDefault { get; set; }

    /// <summary>Where the files live on this computer.</summary>
    public string StorePath { get; }

    /// <summary>"{count} documents, {size}".</summary>
    [ObservableProperty]
    public partial string StorageText { get; private set; } = "";

    /// <summary>How the full-text index is doing ("354 indexed" / read-only / can't open it).</summary>
    [ObservableProperty]
    public partial string IndexStatusText { get; private set; } = "";

    /// <summary>True when the index opened read-write.</summary>
    [ObservableProperty]
    public partial bool IndexIsHealthy { get; private set; }

    /// <summary>How OCR is doing ("Ready" / the missing-component message).</summary>
    [ObservableProperty]
    public partial string OcrStatusText { get; private set; } = "";

    /// <summary>True when OCR can run.</summary>
    [ObservableProperty]
    public partial bool OcrIsReady { get; private set; }

    /// <summary>Short help line under the OCR combo.</summary>
    public string StatusText => Strings.DocumentsSettingsStatusText;

    /// <summary>Which tab a document opens on by default.</summary>
    [ObservableProperty]
    public partial DocumentDetailTab DefaultDetailTab { get; set; }

    /// <summary>Bound to the radio pair — true when the Preview tab is the default.</summary>
    public bool IsDefaultTabPreview
    {
        get => DefaultDetailTab == DocumentDetailTab.Preview;
        // Setting false is ignored: the radio being unchecked is handled by its partner setting
        // the other tab to true.
        set { if (value) DefaultDetailTab = DocumentDetailTab.Preview; }
    }

    /// <summary>Bound to the radio pair — true when the Text tab is the default.</summary>
    public bool IsDefaultTabText
    {
        get => DefaultDetailTab == DocumentDetailTab.Text;
        set { if (value) DefaultDetailTab = DocumentDetailTab.Text; }
    }

    /// <summary>Reads the store, index and OCR status fresh.</summary>
    public void Refresh()
    {
        // Every status failure is swallowed, so a throw partway leaves the earlier lines updated
        // and the later ones at their previous values.
        try
        {
            RefreshCore();
        }
        catch
        {
            // A settings page that can't read a status line isn't worth crashing over.
        }
    }

    private void RefreshCore()
    {
        // Archived documents are included so the count matches the files that take up space in the
        // store.
        int total = _documents.List(new DocumentListQuery(IncludeDeleted: true)).Count;
        StorageText = string.Format(Strings.DocumentsStorageFormat, total, FormatSize(_fileStore.TotalSizeBytes()));

        SearchIndexStatus index = _searchIndex.Status;
        // Healthy only when all three hold: open, writable and no reported problem. A read-only
        // index still shows counts but is not flagged healthy.
        IndexIsHealthy = index is { IsOpen: true, IsReadOnly: false, Problem: null };
        // Order matters: a closed index shows the unavailable text even if it also carries a
        // problem, and a problem message wins over the read-only and OK formats.
        IndexStatusText = !index.IsOpen
            ? Strings.DocumentsIndexUnavailable
            : index.Problem is { } problem
                ? problem
                : index.IsReadOnly
                    ? string.Format(Strings.DocumentsIndexReadOnlyFormat, index.IndexedDocuments, FormatSize(index.SizeBytes))
                    : string.Format(Strings.DocumentsIndexOkFormat, index.IndexedDocuments, FormatSize(index.SizeBytes));

        OcrAvailability ocr = _ocr.Check();
        OcrIsReady = ocr.IsAvailable;
        OcrStatusText = ocr.IsAvailable
            ? Strings.DocumentsOcrReady
            : ocr.Problem switch
            {
                OcrProblem.MissingTessdata => Strings.DocumentsOcrMissingTessdata,
                OcrProblem.MissingNativeLibrary => Strings.DocumentsOcrMissingNative,
                _ => Strings.DocumentsOcrUnavailable,
            };
    }

    [RelayCommand]
    private void OpenStoreFolder() => _dialogService.OpenFolder(ConfigPaths.DocumentsDirectory);

    /// <summary>"12 KB" / "1.4 MB".</summary>
    private static string FormatSize(long bytes)
    {
        // From 1 MiB up, one decimal place in MB: 1,468,006 bytes gives "1.4". Below that, whole
        // KB rounded, so 12,800 bytes gives 13.
        if (bytes >= 1_048_576) return string.Format(Strings.DocumentSizeMbFormat, (bytes / 1_048_576.0).ToString("0.0"));
        long kb = (long)Math.Round(bytes / 1024.0);
        // A non-zero size under 512 bytes would round to 0 KB; it is shown as 1 KB so only an
        // empty store reads 0.
        return string.Format(Strings.DocumentSizeKbFormat, Math.Max(kb, bytes > 0 ? 1 : 0));
    }

    partial void OnOcrLanguageChanged(OcrLanguageOption value)
    {
        if (_loading) return;
        _settings.Set(AppSettingKeys.DocumentsOcrLanguage, value.Value);
    }

    partial void OnKeepOriginalDefaultChanged(bool value)
    {
        if (_loading) return;
        _settings.Set(AppSettingKeys.DocumentsKeepOriginalDefault, value);
    }

    partial void OnDefaultDetailTabChanged(DocumentDetailTab value)
    {
        // The radio bindings are computed from DefaultDetailTab, so both are raised on every
        // change, including during loading, to keep the pair in step.
        OnPropertyChanged(nameof(IsDefaultTabPreview));
        OnPropertyChanged(nameof(IsDefaultTabText));
        if (_loading) return;
        _settings.Set(AppSettingKeys.DocumentsDefaultDetailTab, value);
    }
}
