/*
 * Drives the detail pane for one document, combining display values derived from the document,
 * editable chip lists for linked people, facilities and tags, per-page units with search hits, and
 * commands for metadata, file, processing and deletion actions. The constructor builds the chips
 * and units, restores the expanded state and default tab from settings, attaches a preview and,
 * when a search hit exists, jumps to it. Edits change the local working lists, write them through
 * the document service, re-index the document and then call the reload callback. Units report hit
 * changes back through NotifyUnitHitsChanged, and the collected hit pages are mirrored into the
 * preview.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

public sealed partial class DocumentDetailViewModel : ObservableObject
{
    private readonly DocumentDetailServices _services;
    private readonly Action _requestReload;
    private readonly IReadOnlyList<LinkTargetOption> _linkTargets;
    private Document _document;
    /// <summary>
    /// Working copy of the tag names; each commit sends the whole list to the document service.
    /// </summary>
    private readonly List<string> _tagNames;
    /// <summary>
    /// Working copy of the linked targets, both people and facilities; each commit sends the whole
    /// list.
    /// </summary>
    private readonly List<LinkTarget> _people;
    private readonly DocumentSearchContext? _search;
    /// <summary>
    /// Units that currently have hits, kept in Units order and replaced as a whole on each
    /// RefreshHits.
    /// </summary>
    private List<DocumentUnitViewModel> _hitUnits = [];
    /// <summary>
    /// Set while RebuildUnits runs, so that each unit's hit notification does not trigger its own
    /// refresh.
    /// </summary>
    private bool _rebuildingUnits;
    /// <summary>
    /// True only during constructor setup, so that loading the saved expanded state does not write
    /// it straight back to settings.
    /// </summary>
    private readonly bool _loadingPreferences;

    public DocumentDetailViewModel(Document document, IReadOnlyList<LinkTargetOption> linkTargets, DocumentDetailServices services, Action requestReload, DocumentSearchContext? search = null, DocumentPreviewViewModel? preview = null, DocumentDetailMode mode = DocumentDetailMode.Editable)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(linkTargets);
        ArgumentNullException.ThrowIfNull(services);
        ArgumentNullException.ThrowIfNull(requestReload);
        _document = document;
        _linkTargets = linkTargets;
        _services = services;
        _requestReload = requestReload;
        _search = search;
        IsReadOnly = mode == DocumentDetailMode.ReadOnly;
        _tagNames = document.Tags.Select(t => t.Name).ToList();
        _people = [.. document.People];
        RebuildPersonChips();
        RebuildTagChips();
        RebuildUnits();
        // OnIsExpandedChanged checks this flag, so assigning the stored value here does not call
        // Settings.Set.
        _loadingPreferences = true;
        IsExpanded = services.Settings.Get(AppSettingKeys.DocumentsDetailsExpanded);
        _loadingPreferences = false;
        // A preview exists only when a paged preview is shown and the document has pages. A
        // passed-in preview is reused only when its DocumentId matches this document. Otherwise a
        // new preview is created.
        Preview = ShowPagedPreview && _document.PageCount > 0 ? preview is { } shared && shared.DocumentId == _document.Id ? shared : new DocumentPreviewViewModel(_document, services.PageRenderer, services.Settings) : null;
        // A reused preview also receives this document's current page list.
        Preview?.AttachPages(_document.Pages);
        // RebuildUnits already refreshed the hits while Preview was still null, so the hit pages
        // reach the preview only from this call.
        SyncHitsToPreview();
        // The default tab comes from settings. A resolved search hit below switches it to the text
        // tab.
        SelectedTab = services.Settings.Get(AppSettingKeys.DocumentsDefaultDetailTab);
        // Returns 0 when there is no search or no hit unit. Otherwise it returns the page number
        // to open.
        int jumpUnit = ResolveJumpUnit();
        if (jumpUnit > 0)
        {
            SelectedTab = DocumentDetailTab.Text;
            ActiveHitUnit = jumpUnit;
            Preview?.GoToPage(jumpUnit);
        }
    }

    public int Id => _document.Id;

    public bool IsReadOnly { get; }

    public bool CanMutate => !IsReadOnly;

    public string Title => _document.Title;

    public AppIcon KindIcon => DocumentKindDisplay.Icon(_document.Kind);

    public string KindLabel => DocumentKindDisplay.Label(_document.Kind);

    public string FileName => _document.OriginalFileName;

    public bool HasOriginal => _document.HasOriginal;

    public bool IsTextOnly => !_document.HasOriginal;

    public bool IsDeleted => _document.IsDeleted;

    public string? ThumbnailPath => _services.FileStore.ThumbnailExists(_document.Id)
        ? _services.FileStore.ThumbnailPath(_document.Id)
        : null;

    public bool HasThumbnail => ThumbnailPath is not null;

    public string SizeText => FormatSize(_document.FileSizeBytes);

    public bool HasMultipleUnits => _document.PageCount > 1;

    public string UnitCountText => HasMultipleUnits
        ? $"{_document.PageCount} {DocumentKindDisplay.UnitShort(_document.Kind)}"
        : "";

    /// <summary>
    /// A missing confidence never counts as low. For example, 69.5 is low and 70 is not.
    /// </summary>
    public bool IsLowConfidence
        => _document.OcrMeanConfidence is { } c && c < 70;

    public string ConfidenceText => _document.OcrMeanConfidence is { } c
        ? string.Format(Strings.DocumentConfidenceFormat, c)
        : "";

    public string DocumentDateText => _document.DocumentDate is { } d
        ? d.ToString("dd.MM.yyyy")
        : "—";

    public string AddedText => _document.CreatedAtUtc.ToLocalTime().ToString("dd.MM.yyyy");

    public bool HasPeople => _people.Any(p => !p.IsFacility);

    public string Notes => _document.Notes;

    public bool HasNotes => !string.IsNullOrWhiteSpace(_document.Notes);

    /// <summary>
    /// The pill flags are derived from the status, with Done split by confidence. For the statuses
    /// tested here, at most one flag is true.
    /// </summary>
    public bool PillIsGood
        => _document.Status == ProcessingStatus.Done && !IsLowConfidence;

    public bool PillIsAvg
        => _document.Status == ProcessingStatus.Done && IsLowConfidence;

    public bool PillIsBelow
        => _document.Status == ProcessingStatus.Failed;

    public bool PillIsLimited
        => _document.Status == ProcessingStatus.Pending;

    public bool PillIsSpecial
        => _document.Status == ProcessingStatus.Running;

    public string StatusText => _document.Status switch
    {
        ProcessingStatus.Pending => Strings.DocumentStatusPending,
        ProcessingStatus.Running => Strings.DocumentStatusRunning,
        ProcessingStatus.Failed => Strings.DocumentStatusFailed,
        _ => IsLowConfidence ? Strings.DocumentStatusDoneLowQuality : Strings.DocumentStatusDone,
    };

    public AppIcon StatusIcon => _document.Status switch
    {
        ProcessingStatus.Pending => AppIcon.Circle,
        ProcessingStatus.Running => AppIcon.ArrowSync,
        ProcessingStatus.Failed => AppIcon.DismissCircle,
        _ => AppIcon.CheckmarkCircle,
    };

    public bool ShowOpen => HasOriginal && _document.Status != ProcessingStatus.Failed;

    public bool ShowSaveCopy => HasOriginal;

    public bool ShowReveal => HasOriginal;

    /// <summary>
    /// Re-running OCR is offered only for paged kinds that have an original and have finished
    /// processing.
    /// </summary>
    public bool ShowRetryOcr => CanMutate && DocumentKindDisplay.IsPaged(_document.Kind) && HasOriginal && _document.Status == ProcessingStatus.Done;

    /// <summary>
    /// Retrying processing is offered only after a failure, and never in read-only mode.
    /// </summary>
    public bool ShowRetryProcessing => CanMutate && _document.Status == ProcessingStatus.Failed;

    public bool CanDelete => CanMutate && !IsDeleted;

    /// <summary>
    /// Only BeginEditMeta, CancelEditMeta and SaveMetaAsync change this. Toggling it also refreshes
    /// the detail, fold and header properties that depend on it.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowDetails)), NotifyPropertyChangedFor(nameof(ShowFold)), NotifyPropertyChangedFor(nameof(HeaderMetaText))]
    public partial bool IsEditingMeta { get; private set; }

    [ObservableProperty] public partial string DraftTitle { get; set; } = "";
    [ObservableProperty] public partial DateTime? DraftDate { get; set; }
    [ObservableProperty] public partial string DraftNotes { get; set; } = "";
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowDetails)), NotifyPropertyChangedFor(nameof(HeaderMetaText))] public partial bool IsExpanded { get; set; }

    /// <summary>
    /// Each user toggle is saved as the new default, except during constructor loading.
    /// </summary>
    partial void OnIsExpandedChanged(bool value)
    {
        if (!_loadingPreferences)
        {
            _services.Settings.Set(AppSettingKeys.DocumentsDetailsExpanded, value);
        }
    }

    // Edit mode forces details on: the draft fields live in the expanded section.
    public bool ShowDetails => CanMutate && (IsExpanded || IsEditingMeta);

    public bool ShowFold => CanMutate && !IsEditingMeta;

    /// <summary>
    /// Always starts with the kind label, for example "Kind · 3 pages", with the unit count only
    /// when there is more than one page. People, facilities and tags are appended only while the
    /// details section is hidden, because otherwise the chips already show them.
    /// </summary>
    public string HeaderMetaText
    {
        get
        {
            var parts = new List<string>(capacity: 5) { KindLabel };
            if (HasMultipleUnits) parts.Add(UnitCountText);
            if (_document.DocumentDate is not null) parts.Add(DocumentDateText);
            if (!ShowDetails)
            {
                var people = _people.Where(p => !p.IsFacility).ToList();
                if (people.Count > 0)
                    parts.Add(string.Format(Strings.DocumentHeaderPeopleFormat, string.Join(", ", people.Select(p => p.DisplayName))));
                var facilities = _people.Where(p => p.IsFacility).ToList();
                if (facilities.Count > 0)
                    parts.Add(string.Format(Strings.DocumentHeaderFacilitiesFormat, string.Join(", ", facilities.Select(p => p.DisplayName))));
                if (_tagNames.Count > 0)
                    parts.Add(string.Format(Strings.DocumentHeaderTagsFormat, string.Join(", ", _tagNames)));
            }
            return string.Join(" · ", parts);
        }
    }

    [RelayCommand]
    private void ToggleExpanded() => IsExpanded = !IsExpanded;

    [RelayCommand] private void BeginEditMeta()
    {
        DraftTitle = _document.Title;
        DraftDate = _document.DocumentDate?.ToDateTime(TimeOnly.MinValue);
        DraftNotes = _document.Notes ?? "";
        IsEditingMeta = true;
    }
    [RelayCommand] private void CancelEditMeta() => IsEditingMeta = false;

    [ObservableProperty]
    public partial LinkTargetOption? NewPerson { get; set; }

    [ObservableProperty] public partial string NewPersonText { get; set; } = "";

    /// <summary>
    /// Computed on every read. It lists non-facility targets whose PersonKey is not already linked,
    /// so a person linked once is no longer offered.
    /// </summary>
    public IReadOnlyList<LinkTargetOption> PersonSuggestions => _linkTargets
        .Where(o => o.Target is { IsFacility: false } && _people.All(p => p.PersonKey != o.Target!.PersonKey))
        .ToList();

    public ObservableCollection<DocumentPersonChipViewModel> People { get; } = [];

    public ObservableCollection<DocumentPersonChipViewModel> Facilities { get; } = [];

    /// <summary>
    /// Same filter as PersonSuggestions, but it keeps only facility targets.
    /// </summary>
    public IReadOnlyList<LinkTargetOption> FacilityOptions => _linkTargets
        .Where(o => o.Target is { IsFacility: true } && _people.All(p => p.PersonKey != o.Target!.PersonKey))
        .ToList();

    public bool ShowFacilities => _linkTargets.Any(o => o.Target is { IsFacility: true });

    public bool HasFacilities => _people.Any(p => p.IsFacility);

    [ObservableProperty]
    public partial LinkTargetOption? NewFacility { get; set; }

    /// <summary>
    /// Setting NewFacility back to null runs this handler again, and that second call returns at
    /// the null check. A target that is already linked is ignored. The commit is started without
    /// being awaited.
    /// </summary>
    partial void OnNewFacilityChanged(LinkTargetOption? value)
    {
        var target = value?.Target;
        if (target is null) return;
        NewFacility = null;
        if (_people.Any(p => p.PersonKey == target.PersonKey)) return;
        _people.Add(target);
        CommitPeopleAsync();
    }

    [ObservableProperty] public partial string NewTagText { get; set; } = "";

    /// <summary>
    /// Reads the full tag list from the service on every get and drops names already on the
    /// document, ignoring case.
    /// </summary>
    public IReadOnlyList<string> TagSuggestions =>
        _services.Tags.List().Select(t => t.Tag.Name)
                              .Where(n => !_tagNames.Contains(n, StringComparer.OrdinalIgnoreCase))
                              .ToList();

    public ObservableCollection<DocumentTagChipViewModel> Tags { get; } = [];

    public ObservableCollection<DocumentUnitViewModel> Units { get; } = [];

    [ObservableProperty]
    public partial DocumentDetailTab SelectedTab { get; set; }

    /// <summary>
    /// The two bool tab properties are derived from SelectedTab, so both are re-raised whenever it
    /// changes.
    /// </summary>
    partial void OnSelectedTabChanged(DocumentDetailTab value)
    {
        OnPropertyChanged(nameof(IsPreviewTab));
        OnPropertyChanged(nameof(IsTextTab));
    }

    /// <summary>
    /// The setter ignores false, so a toggle control that unchecks this tab does not move
    /// SelectedTab.
    /// </summary>
    public bool IsPreviewTab
    {
        get => SelectedTab == DocumentDetailTab.Preview;
        set { if (value) SelectedTab = DocumentDetailTab.Preview; }
    }

    public bool IsTextTab
    {
        get => SelectedTab == DocumentDetailTab.Text;
        set { if (value) SelectedTab = DocumentDetailTab.Text; }
    }

    [ObservableProperty]
    public partial bool IsFullScreen { get; set; }

    partial void OnIsFullScreenChanged(bool value)
    {
        OnPropertyChanged(nameof(FullScreenIcon));
        OnPropertyChanged(nameof(FullScreenLabel));
        OnPropertyChanged(nameof(FullScreenTooltip));
    }

    public bool ShowFullScreenToggle => CanMutate;

    public AppIcon FullScreenIcon => IsFullScreen ? AppIcon.FullScreenMinimize : AppIcon.FullScreenMaximize;

    public string FullScreenLabel => IsFullScreen ? Strings.DocumentExitFullScreen : Strings.DocumentFullScreen;

    public string FullScreenTooltip => IsFullScreen ? Strings.DocumentExitFullScreenTooltip : Strings.DocumentFullScreenTooltip;

    [RelayCommand]
    private void ToggleFullScreen() => IsFullScreen = !IsFullScreen;

    public bool IsPaged => DocumentKindDisplay.IsPaged(_document.Kind);

    public bool HasUnits => Units.Count > 0;

    /// <summary>
    /// Without a search context the text comes back as one unhighlighted segment, or as no segments
    /// when the text is empty.
    /// </summary>
    internal IReadOnlyList<SnippetSegment> Highlight(string text)
        => _search?.Highlighter.Highlight(text) ?? (text.Length > 0 ? [new SnippetSegment(text, false)] : []);

    /// <summary>
    /// Called by a unit when its hits change. It is a no-op during a rebuild, which refreshes once
    /// when it finishes.
    /// </summary>
    internal void NotifyUnitHitsChanged()
    {
        if (_rebuildingUnits)
        {
            // Building: every unit fires; the single refresh runs once the rebuild finishes.
            return;
        }
        RefreshHits();
    }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HitBarText))]
    public partial int ActiveHitUnit { get; private set; }

    /// <summary>
    /// Marks as active only the units whose page number equals the new value, and clears every
    /// other unit.
    /// </summary>
    partial void OnActiveHitUnitChanged(int value)
    {
        foreach (DocumentUnitViewModel unit in Units)
        {
            unit.IsActiveHit = unit.PageNumber == value;
        }
    }

    public bool HasHits => _hitUnits.Count > 0;

    public bool CanNavigateHits => _hitUnits.Count > 1;

    /// <summary>
    /// Shows the active hit's label, its 1-based position and the total. For example, when the
    /// active page is the second of three hit units, the position is 2 and the total is 3. If the
    /// active page is not a hit, the first hit's label is shown with position 1.
    /// </summary>
    public string HitBarText
    {
        get
        {
            if (_hitUnits.Count == 0)
            {
                return "";
            }
            int index = _hitUnits.FindIndex(u => u.PageNumber == ActiveHitUnit);
            string label = index >= 0 ? _hitUnits[index].LabelText : _hitUnits[0].LabelText;
            return string.Format(Strings.DocumentHitBarFormat, label, Math.Max(index, 0) + 1, _hitUnits.Count);
        }
    }

    [RelayCommand]
    private void PreviousHit() => MoveHit(-1);

    [RelayCommand]
    private void NextHit() => MoveHit(1);

    /// <summary>
    /// Steps wrap around. For example, with 3 hits at index 0 and step -1, the result is (0 - 1 +
    /// 3) % 3 = 2, the last hit. If the active page is not among the hits, the move goes to the
    /// first hit whatever the step.
    /// </summary>
    private void MoveHit(int step)
    {
        if (_hitUnits.Count == 0)
        {
            return;
        }
        int index = _hitUnits.FindIndex(u => u.PageNumber == ActiveHitUnit);
        // Adding the count before the modulo keeps the index non-negative when stepping back from
        // 0.
        int next = index < 0 ? 0 : (index + step + _hitUnits.Count) % _hitUnits.Count;
        ActiveHitUnit = _hitUnits[next].PageNumber;
        Preview?.GoToPage(ActiveHitUnit);
    }

    private void RefreshHits()
    {
        // Snapshots the hit units, then raises the hit properties and mirrors the page numbers
        // into the preview.
        _hitUnits = Units.Where(u => u.HasHits).ToList();
        OnPropertyChanged(nameof(HasHits));
        OnPropertyChanged(nameof(CanNavigateHits));
        OnPropertyChanged(nameof(HitBarText));
        SyncHitsToPreview();
    }

    private void SyncHitsToPreview()
        => Preview?.MarkHits(_hitUnits.Select(u => u.PageNumber));

    /// <summary>
    /// The search's BestUnit is used only when it is positive and is itself a hit page. Otherwise
    /// the first hit page is used.
    /// </summary>
    private int ResolveJumpUnit()
    {
        if (_search is null || _hitUnits.Count == 0)
        {
            return 0;
        }
        return _search.BestUnit > 0 && _hitUnits.Any(u => u.PageNumber == _search.BestUnit)
            ? _search.BestUnit
            : _hitUnits[0].PageNumber;
    }

    public DocumentPreviewViewModel? Preview { get; }

    public bool HasPreview => Preview is not null;

    /// <summary>
    /// Reads 0 when there is no preview, and the setter then does nothing.
    /// </summary>
    public int CurrentPage
    {
        get => Preview?.CurrentPage ?? 0;
        set => Preview?.GoToPage(value);
    }

    /// <summary>
    /// Without a preview, falls back to the document's own page list.
    /// </summary>
    public int PageCount => Preview?.PageCount ?? _document.Pages.Count;

    public bool ShowFailedBanner => _document.Status == ProcessingStatus.Failed;

    public string? ErrorText => _document.ProcessingError;

    public bool ShowProcessingBanner => _document.Status is ProcessingStatus.Pending or ProcessingStatus.Running;

    public string ProcessingBannerText => _document.Status == ProcessingStatus.Running
        ? Strings.DocumentPreviewRunning
        : Strings.DocumentPreviewQueued;

    public bool ShowTextOnlyBanner => _document.Status == ProcessingStatus.Done && !HasOriginal;

    public bool ShowOfficePreview => _document.Status == ProcessingStatus.Done && HasOriginal && !IsPaged;

    public bool ShowPagedPreview => _document.Status == ProcessingStatus.Done && HasOriginal && IsPaged;

    /// <summary>
    /// The date picker's DateTime is reduced to its date part. Edit mode closes only after indexing
    /// finishes, and the owner is then asked to reload.
    /// </summary>
    [RelayCommand]
    private async Task SaveMetaAsync()
    {
        _services.Documents.UpdateMetadata(_document.Id, new DocumentMetadataUpdate(DraftTitle, DraftDate is { } d ? DateOnly.FromDateTime(d) : null, DraftNotes));
        await _services.Indexer.IndexAsync(_document.Id, CancellationToken.None);
        IsEditingMeta = false;
        _requestReload();
    }

    [RelayCommand]
    private async Task AddPersonAsync()
    {
        // A chosen suggestion takes precedence over typed text.
        LinkTargetOption? chosen = NewPerson;
        if (chosen?.Target is null)
        {
            string name = NewPersonText.Trim();
            if (name.Length == 0)
            {
                return;
            }
            // A typed name links the person of that name, if one is listed. If nothing matches,
            // the list is unchanged but the links are still committed.
            if (PersonSuggestions.FirstOrDefault(o => DiacriticFolding.Fold(o.DisplayName) == DiacriticFolding.Fold(name))?.Target is { } target)
            {
                _people.Add(target);
            }
        }
        else
        {
            _people.Add(chosen.Target);
        }
        // Both inputs are cleared before the commit, whether or not anything was added.
        NewPerson = null;
        NewPersonText = "";
        await CommitPeopleAsync();
    }

    /// <summary>
    /// Removes every entry with the same PersonKey, not just the first one.
    /// </summary>
    private async Task RemovePersonAsync(LinkTarget target)
    {
        _people.RemoveAll(p => p.PersonKey == target.PersonKey);
        await CommitPeopleAsync();
    }

    [RelayCommand]
    private async Task AddTagAsync()
    {
        string name = NewTagText.Trim();
        if (name.Length == 0)
        {
            return;
        }
        // A name that is already present, ignoring case, is not added again, but the commit and
        // input clearing still happen.
        if (!_tagNames.Contains(name, StringComparer.OrdinalIgnoreCase))
        {
            _tagNames.Add(name);
        }
        NewTagText = "";
        await CommitTagsAsync();
    }

    /// <summary>
    /// Passed to each tag chip as its removal callback. It removes every case variant of the name.
    /// </summary>
    private async void RemoveTag(string name)
    {
        _tagNames.RemoveAll(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        await CommitTagsAsync();
    }

    [RelayCommand]
    private void Open()
    {
        if (!HasOriginal)
        {
            return;
        }
        _services.Dialogs.OpenFile(_services.FileStore.OriginalPath(_document.Id, _document.Extension));
    }

    [RelayCommand]
    private async Task SaveCopyAsync()
    {
        if (!HasOriginal)
        {
            return;
        }
        // The filter label is the extension without its dot, in upper case, so ".pdf" becomes
        // "PDF". A null result means the dialog was cancelled.
        string? destination = await _services.Dialogs.SaveFileAsync(Strings.Save, FileName, _document.Extension, _document.Extension.TrimStart('.').ToUpperInvariant());
        if (destination is null)
        {
            return;
        }
        string source = _services.FileStore.OriginalPath(_document.Id, _document.Extension);
        // The copy runs off the calling thread and replaces an existing file at the destination.
        await Task.Run(() => File.Copy(source, destination, overwrite: true));
        _services.Status.Report(StatusSeverity.Success, Strings.DocumentSavedCopy);
    }

    [RelayCommand]
    private void RevealInFolder()
    {
        if (!HasOriginal)
        {
            return;
        }
        _services.Dialogs.RevealFile(_services.FileStore.OriginalPath(_document.Id, _document.Extension));
    }

    [RelayCommand]
    private void RetryOcr() => RequeueProcessing(forceOcr: true);

    /// <summary>
    /// Keeps the document's current ForceOcr choice, while RetryOcr always forces OCR.
    /// </summary>
    [RelayCommand]
    private void RetryProcessing() => RequeueProcessing(forceOcr: _document.ForceOcr);

    /// <summary>
    /// Queues processing, notifies RequeueRequested subscribers with the document id, reports the
    /// status, then asks for a reload.
    /// </summary>
    private void RequeueProcessing(bool forceOcr)
    {
        _services.Documents.RequestProcessing(_document.Id, forceOcr);
        RequeueRequested?.Invoke(this, _document.Id);
        _services.Status.Report(StatusSeverity.Info, Strings.DocumentQueuedForProcessing);
        _requestReload();
    }

    public event EventHandler<int>? RequeueRequested;

    /// <summary>
    /// Acts only after confirmation, then drops the document from the search index.
    /// </summary>
    [RelayCommand]
    private async Task DeleteAsync()
    {
        bool confirm = await _services.Dialogs.ShowConfirmAsync(Strings.DocumentDeleteTitle, string.Format(Strings.DocumentDeleteBody, Title));
        if (!confirm)
        {
            return;
        }
        _services.Documents.Delete(_document.Id);
        await _services.Indexer.RemoveAsync(_document.Id, CancellationToken.None);
        _requestReload();
    }

    /// <summary>
    /// Restoring needs no confirmation and puts the document back into the index.
    /// </summary>
    [RelayCommand]
    private async Task RestoreAsync()
    {
        _services.Documents.Restore(_document.Id);
        await _services.Indexer.IndexAsync(_document.Id, CancellationToken.None);
        _requestReload();
    }

    /// <summary>
    /// Uses the trash dialog texts and removes the document from the index once it is gone.
    /// </summary>
    [RelayCommand]
    private async Task DeletePermanentlyAsync()
    {
        bool confirm = await _services.Dialogs.ShowConfirmAsync(Strings.TrashDeleteForeverTitle, string.Format(Strings.TrashDeleteForeverBody, Title));
        if (!confirm)
        {
            return;
        }
        _services.Documents.DeletePermanently(_document.Id);
        await _services.Indexer.RemoveAsync(_document.Id, CancellationToken.None);
        _requestReload();
    }

    /// <summary>Stores the links, re-indexes the document and redraws the chips.</summary>
    private async Task CommitPeopleAsync()
    {
        // Stores the links first, then redraws the chips and suggestion lists before the indexing
        // await, so the pane updates straight away.
        _services.Documents.SetPeople(_document.Id, _people);
        RebuildPersonChips();
        OnPropertyChanged(nameof(PersonSuggestions));
        OnPropertyChanged(nameof(FacilityOptions));
        await _services.Indexer.IndexAsync(_document.Id, CancellationToken.None);
        _requestReload();
    }

    /// <summary>Stores the tags, re-indexes the document and redraws the chips.</summary>
    private async Task CommitTagsAsync()
    {
        // Stores the tags first, then redraws the chips and suggestions before indexing and
        // reloading.
        _services.Documents.SetTags(_document.Id, _tagNames);
        RebuildTagChips();
        OnPropertyChanged(nameof(TagSuggestions));
        await _services.Indexer.IndexAsync(_document.Id, CancellationToken.None);
        _requestReload();
    }

    /// <summary>Stores a corrected page text and re-indexes the document.</summary>
    internal async Task SavePageTextAsync(int pageNumber, string text)
    {
        // Stores the corrected text for one page and re-indexes. Unlike the other commits, it does
        // not call the reload callback.
        _services.Documents.SetPageText(_document.Id, pageNumber, text);
        await _services.Indexer.IndexAsync(_document.Id, CancellationToken.None);
    }

    /// <summary>
    /// Splits the targets into People and Facilities by IsFacility, keeping their order. Each chip
    /// gets a callback that removes its target.
    /// </summary>
    private void RebuildPersonChips()
    {
        People.Clear();
        Facilities.Clear();
        foreach (LinkTarget target in _people)
        {
            (target.IsFacility ? Facilities : People).Add(new DocumentPersonChipViewModel(target, t => RemovePersonAsync(t)));
        }
        OnPropertyChanged(nameof(HasPeople));
        OnPropertyChanged(nameof(HasFacilities));
        OnPropertyChanged(nameof(HeaderMetaText));
    }

    private void RebuildTagChips()
    {
        Tags.Clear();
        // Looks up tag colours by name, ignoring case. A tag with no entry gets a null colour.
        var colors = _services.Tags.List().ToDictionary(t => t.Tag.Name, t => t.Tag.Color, StringComparer.OrdinalIgnoreCase);
        foreach (string name in _tagNames)
        {
            colors.TryGetValue(name, out string? color);
            Tags.Add(new DocumentTagChipViewModel(name, color, RemoveTag));
        }
        OnPropertyChanged(nameof(HeaderMetaText));
    }

    /// <summary>
    /// The try/finally resets the flag even if building a unit throws, so hit notifications are not
    /// suppressed for good.
    /// </summary>
    private void RebuildUnits()
    {
        _rebuildingUnits = true;
        try
        {
            Units.Clear();
            foreach (DocumentPage page in _document.Pages)
            {
                Units.Add(new DocumentUnitViewModel(page, _document.Kind, this));
            }
        }
        finally
        {
            _rebuildingUnits = false;
        }
        OnPropertyChanged(nameof(HasUnits));
        // One refresh covers every unit that reported hits during the rebuild.
        RefreshHits();
    }

    /// <summary>
    /// Sizes under 1024 KB are shown as whole kilobytes, and a non-zero size never shows as 0. For
    /// example, 500 bytes is 0.49 KB, which rounds to 0 and is raised to 1, while 0 bytes stays 0.
    /// Math.Round uses banker's rounding, so 2.5 KB shows as 2. Larger sizes are shown in MB with
    /// one decimal, so 3,145,728 bytes gives 3.0.
    /// </summary>
    private static string FormatSize(long bytes)
    {
        double kb = bytes / 1024.0;
        return kb < 1024
            ? string.Format(Strings.DocumentSizeKbFormat, Math.Max((long)Math.Round(kb), bytes > 0 ? 1 : 0))
            : string.Format(Strings.DocumentSizeMbFormat, (kb / 1024.0).ToString("0.0"));
    }
}
