/*
 * Collects one or more file paths, fingerprints each with SHA-256, and gathers one shared set of
 * metadata: tags, linked people and facilities, date, notes, and the keep-original and OCR flags.
 * BuildResult turns each supported file into its own NewDocument carrying that metadata. Paths
 * arrive through AddPathsAsync, either from the file dialog command or handed in by a caller.
 * File, tag and person chips call back into RemoveFile, RemoveTag and RemovePersonAsync. The
 * private lists _tagNames and _people hold the real selections; Tags, People and Facilities are
 * rebuilt from them, and the computed banner and label getters are re-raised by hand.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Cryptography;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

// Sheet for adding 1–N files with one shared set of metadata. Drives both the one-file
// and many-files entries. Every file still becomes its own document — the shared
// metadata is applied to each.
public sealed partial class AddDocumentViewModel : ObservableObject
{
    private readonly IDocumentService _documentService;
    private readonly IDialogService _dialogService;
    private readonly IReadOnlyList<LinkTargetOption> _linkTargets;

    public AddDocumentViewModel(
        IReadOnlyList<LinkTargetOption> linkTargets,
        IReadOnlyList<Tag> allTags,
        bool keepOriginalDefault,
        bool ocrAvailable,
        IDocumentService documentService,
        IDialogService dialogService)
    {
        ArgumentNullException.ThrowIfNull(linkTargets);
        ArgumentNullException.ThrowIfNull(allTags);
        ArgumentNullException.ThrowIfNull(documentService);
        ArgumentNullException.ThrowIfNull(dialogService);
        _linkTargets = linkTargets;
        _documentService = documentService;
        _dialogService = dialogService;
        // Keys ignore case, and when two tags differ only in case the first one's color wins;
        // grouping first keeps ToDictionary from throwing on such duplicates. For example, "Lease"
        // (red) followed by "lease" (blue) yields one key, "Lease", mapped to red.
        _tagColors =
            allTags.GroupBy(t => t.Name, StringComparer.OrdinalIgnoreCase)
                   .ToDictionary(g => g.Key, g => g.First().Color, StringComparer.OrdinalIgnoreCase);
        KeepOriginal = keepOriginalDefault;
        OcrAvailable = ocrAvailable;
    }

    public ObservableCollection<AddDocumentFileViewModel> Files { get; } = [];

    [ObservableProperty]
    public partial bool KeepOriginal { get; set; }

    [ObservableProperty]
    public partial bool ForceOcr { get; set; }

    [ObservableProperty]
    public partial DateTime? DocumentDate { get; set; }

    [ObservableProperty]
    public partial string Notes { get; set; } = "";

    public bool OcrAvailable { get; }

    private readonly List<string> _tagNames = [];
    private readonly IReadOnlyDictionary<string, string?> _tagColors;

    public ObservableCollection<DocumentTagChipViewModel> Tags { get; } = [];

    [ObservableProperty]
    public partial string NewTagText { get; set; } = "";

    /// <summary>
    /// Recomputed on every read as the known names not yet chosen, sorted for the current culture,
    /// so every change to _tagNames must raise a change for this property.
    /// </summary>
    public IReadOnlyList<string> TagSuggestions =>
        _tagColors.Keys.Where(n => !_tagNames.Contains(n, StringComparer.OrdinalIgnoreCase))
                      .OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase)
                      .ToList();

    // People and facilities every file is linked to.
    private readonly List<LinkTarget> _people = [];

    /// <summary>
    /// Both collections are only views of _people split by IsFacility; RebuildPersonChips clears
    /// and refills them, so edits made to them directly are lost on the next rebuild.
    /// </summary>
    public ObservableCollection<DocumentPersonChipViewModel> People  { get; } = [];
    public ObservableCollection<DocumentPersonChipViewModel> Facilities  { get; } = [];

    [ObservableProperty]
    public partial string NewPersonText { get; set; } = "";

    [ObservableProperty]
    public partial LinkTargetOption? NewPerson { get; set; }

    /// <summary>
    /// Drops facilities, options without a Target, and any PersonKey already linked.
    /// </summary>
    public IReadOnlyList<LinkTargetOption> PersonSuggestions =>
        [.. _linkTargets.Where(o => o.Target is { IsFacility: false } t
                                 && _people.All(p => p.PersonKey != t.PersonKey))];

    [ObservableProperty]
    public partial LinkTargetOption? NewFacility { get; set; }

    /// <summary>
    /// Picking a facility links it at once and clears the selection so the same picker can be used
    /// again; the null assignment re-enters this handler and stops at the guard.
    /// </summary>
    partial void OnNewFacilityChanged(LinkTargetOption? value)
    {
        if (value?.Target is not { } target) return;
        NewFacility = null;
        AddPerson(target);
    }

    public IReadOnlyList<LinkTargetOption> FacilityOptions =>
        [.. _linkTargets.Where(o => o.Target is { IsFacility: true } t
                                 && _people.All(p => p.PersonKey != t.PersonKey))];

    /// <summary>
    /// Depends only on the fixed _linkTargets, so it is never re-raised.
    /// </summary>
    public bool ShowFacilities => _linkTargets.Any(o => o.Target is { IsFacility: true });

    public bool HasFacilities => _people.Any(p => p.IsFacility);

    /// <summary>
    /// A target whose PersonKey is already linked is ignored, so adding it twice does nothing.
    /// </summary>
    public void AddPerson(LinkTarget target)
    {
        ArgumentNullException.ThrowIfNull(target);
        if (_people.Any(p => p.PersonKey == target.PersonKey)) return;
        _people.Add(target);
        RebuildPersonChips();
        OnPropertyChanged(nameof(PersonSuggestions));
        OnPropertyChanged(nameof(FacilityOptions));
    }

    /// <summary>
    /// Unlike AddTag this throws on blank input; the trimmed form is stored, and a case-insensitive
    /// repeat keeps the first spelling.
    /// </summary>
    public void AddTagName(string name)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(name);
        var trimmed = name.Trim();
        if (_tagNames.Contains(trimmed, StringComparer.OrdinalIgnoreCase)) return;
        _tagNames.Add(trimmed);
        RebuildTagChips();
        OnPropertyChanged(nameof(TagSuggestions));
    }

    [RelayCommand]
    private void AddSelectedPerson()
    {
        // The target is read before NewPerson is cleared, since clearing it would lose the choice.
        var target = NewPerson?.Target;
        NewPerson = null;       // ComboBox does not reset for us
        NewPersonText = "";
        if (target is not null) AddPerson(target);
    }

    /// <summary>
    /// Returns a Task only to fit the chip's removal callback; every entry with the key is removed.
    /// </summary>
    private Task RemovePersonAsync(LinkTarget target)
    {
        _people.RemoveAll(p => p.PersonKey == target.PersonKey);
        RebuildPersonChips();
        OnPropertyChanged(nameof(PersonSuggestions));
        OnPropertyChanged(nameof(FacilityOptions));
        return Task.CompletedTask;
    }

    private void RebuildPersonChips()
    {
        People.Clear();
        Facilities.Clear();
        foreach (var target in _people)
            (target.IsFacility ? Facilities : People)
                .Add(new(target, RemovePersonAsync));
        OnPropertyChanged(nameof(HasFacilities));
    }

    [RelayCommand]
    private async Task AddFilesAsync()
    {
        var candidates = await _dialogService.OpenDocumentFilesAsync(Strings.DocumentAddTitleMany);
        await AddPathsAsync(candidates);
    }

    /// <summary>
    /// Queues files picked, dropped or handed in, each with its fingerprint; a supported file
    /// already in the archive raises the duplicate banner.
    /// </summary>
    public async Task AddPathsAsync(IReadOnlyList<string> candidates)
    {
        if (candidates.Count == 0) return;
        // Holds paths already queued, ignoring case; because Add also fails for a repeat inside
        // candidates, a path dropped twice in one batch is queued once.
        var existing = Files.Select(f => f.SourcePath).ToHashSet(StringComparer.OrdinalIgnoreCase);
        foreach (var path in candidates)
        {
            if (!existing.Add(path)) continue;
            // The hash runs on the thread pool so the UI stays responsive, while files are still
            // processed one after another; an unreadable file gets a null hash and is skipped by
            // the duplicate lookup below.
            var vm = new AddDocumentFileViewModel(path, RemoveFile) { Sha256 = await Task.Run(() => TryComputeSha256(path)) };
            // Editing a title can change CanAdd, so each file raises it.
            vm.TitleChanged += (_, _) => OnPropertyChanged(nameof(CanAdd));
            Files.Add(vm);
            // The ??= keeps the first duplicate found; once one is set, later files are not looked
            // up.
            if (vm.IsSupported && vm.Sha256 != null)
                DuplicateOf ??= _documentService.FindBySha256(vm.Sha256);
        }
        RaiseDerived();
    }

    private void RemoveFile(AddDocumentFileViewModel file)
    {
        Files.Remove(file);
        // Recomputed from scratch because the removed file may have been the duplicate's source;
        // when no remaining supported file matches, the result is null and the banner hides.
        DuplicateOf = Files.Where(f => f.IsSupported && f.Sha256 != null)
            .Select(f => _documentService.FindBySha256(f.Sha256!))
            .FirstOrDefault(d => d is not null);
        RaiseDerived();
    }

    /// <summary>
    /// Drives both the force-OCR toggle and the OCR-unavailable banner.
    /// </summary>
    public bool AnyPaged => Files.Any(f => f.IsPaged);
    public bool ShowForceOcr => AnyPaged;
    public bool ShowOcrUnavailableBanner => !OcrAvailable && AnyPaged;

    public IReadOnlyList<string> UnsupportedFileNames =>
        Files.Where(f => !f.IsSupported).Select(f => f.Name).ToList();
    public bool HasUnsupported => UnsupportedFileNames.Count > 0;
    public string UnsupportedNames => string.Join(", ", UnsupportedFileNames);
    public string UnsupportedBannerTitle =>
        string.Format(Strings.DocumentAddUnsupportedTitleFormat, UnsupportedNames);

    [ObservableProperty]
    public partial Document? DuplicateOf { get; private set; }

    public bool HasDuplicate => DuplicateOf is not null;
    public string DuplicateTitle => DuplicateOf?.Title ?? "";
    public string DuplicateBannerText => string.Format(Strings.DocumentAddDuplicateSubFormat, DuplicateTitle);

    public string KeepOriginalSubText => KeepOriginal
        ? Strings.DocumentAddKeepOriginalOn
        : Strings.DocumentAddKeepOriginalOff;

    partial void OnKeepOriginalChanged(bool value) => OnPropertyChanged(nameof(KeepOriginalSubText));
    partial void OnDuplicateOfChanged(Document? value)
    {
        OnPropertyChanged(nameof(HasDuplicate));
        OnPropertyChanged(nameof(DuplicateTitle));
        OnPropertyChanged(nameof(DuplicateBannerText));
    }

    /// <summary>
    /// True only with at least one supported file and a non-blank title on each supported one;
    /// unsupported files never block it. One titled PDF plus one unsupported file gives true.
    /// </summary>
    public bool CanAdd => Files.Any(f => f.IsSupported) && Files.Where(f => f.IsSupported).All(f => !string.IsNullOrWhiteSpace(f.Title));

    public int SupportedCount => Files.Count(f => f.IsSupported);
    /// <summary>
    /// With 0 or 1 supported files the plain label is used; with 3 the count format is filled with
    /// 3.
    /// </summary>
    public string ConfirmLabel => SupportedCount <= 1
        ? Strings.DocumentAddConfirm
        : string.Format(Strings.DocumentAddConfirmCountFormat, SupportedCount);

    /// <summary>
    /// Counts all files, unsupported ones included, unlike ConfirmLabel.
    /// </summary>
    public string DialogTitle => Files.Count <= 1 ? Strings.DocumentAddTitleOne : Strings.DocumentAddTitleMany;

    [RelayCommand]
    private void AddTag()
    {
        // The box is cleared before the checks, so a blank or repeated entry still empties it.
        var name = NewTagText.Trim();
        NewTagText = "";
        if (name.Length == 0 || _tagNames.Contains(name, StringComparer.OrdinalIgnoreCase))
            return;
        _tagNames.Add(name);
        RebuildTagChips();
        OnPropertyChanged(nameof(TagSuggestions));
    }

    private void RemoveTag(string name)
    {
        _tagNames.RemoveAll(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        RebuildTagChips();
        OnPropertyChanged(nameof(TagSuggestions));
    }

    public IReadOnlyList<NewDocument> BuildResult()
    {
        // Keeps only the date part; the time of day is dropped.
        DateOnly? date = DocumentDate is { } d ? DateOnly.FromDateTime(d) : null;
        var notes = string.IsNullOrWhiteSpace(Notes) ? null : Notes.Trim();
        // The inbox tag is added to every batch, and the case-insensitive Distinct drops it if the
        // user already chose it. The same tags list and the _people list itself are passed to
        // every NewDocument.
        var tags = _tagNames.Append(Strings.DocumentsInboxTag)
                            .Distinct(StringComparer.OrdinalIgnoreCase)
                            .ToList();

        // Only supported files become documents; titles are trimmed, and ForceOcr applies only to
        // paged files even when the toggle is on.
        return Files.Where(f => f.IsSupported)
                    .Select(f => new NewDocument(
                        SourcePath: f.SourcePath,
                        Title: f.Title.Trim(),
                        KeepOriginal: KeepOriginal,
                        ForceOcr: ForceOcr && f.IsPaged,
                        TagNames: tags,
                        People: _people,
                        DocumentDate: date,
                        Notes: notes))
                    .ToList();
    }

    /// <summary>
    /// A tag typed by the user that is not in _tagColors gets a null color.
    /// </summary>
    private void RebuildTagChips()
    {
        Tags.Clear();
        foreach (var name in _tagNames)
        {
            _tagColors.TryGetValue(name, out var color);
            Tags.Add(new DocumentTagChipViewModel(name, color, RemoveTag));
        }
    }

    /// <summary>
    /// Every getter here is computed from Files or DuplicateOf, so this must run after any change
    /// to Files. The duplicate properties are included because OnDuplicateOfChanged fires only when
    /// DuplicateOf actually changes.
    /// </summary>
    private void RaiseDerived()
    {
        OnPropertyChanged(nameof(AnyPaged));
        OnPropertyChanged(nameof(ShowForceOcr));
        OnPropertyChanged(nameof(ShowOcrUnavailableBanner));
        OnPropertyChanged(nameof(UnsupportedFileNames));
        OnPropertyChanged(nameof(HasUnsupported));
        OnPropertyChanged(nameof(UnsupportedNames));
        OnPropertyChanged(nameof(UnsupportedBannerTitle));
        OnPropertyChanged(nameof(HasDuplicate));
        OnPropertyChanged(nameof(DuplicateTitle));
        OnPropertyChanged(nameof(DuplicateBannerText));
        OnPropertyChanged(nameof(CanAdd));
        OnPropertyChanged(nameof(SupportedCount));
        OnPropertyChanged(nameof(ConfirmLabel));
        OnPropertyChanged(nameof(DialogTitle));
    }

    /// <summary>
    /// Any failure to open or read the file yields null instead of an exception; success gives the
    /// lowercase hex digest.
    /// </summary>
    private static string? TryComputeSha256(string path)
    {
        try
        {
            using var stream = File.OpenRead(path);
            return Convert.ToHexStringLower(SHA256.HashData(stream));
        }
        catch
        {
            return null;
        }
    }
}
