/*
 * Builds the display state of one document row in the documents list. The constructor copies fixed
 * fields from a Document, picks a headline person and, when a search hit with snippet segments is
 * given, formats a line saying where the match was found. Processing state lives in four private
 * fields, and RecomputeStatus turns them into the observable pill flags, status icon, status text
 * and tooltip. SetRunning and ApplyProgress change those fields from progress reports. The tooltip
 * embeds the current StatusText, so the status text must be set before BuildTooltipDetails runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using Strings = CongregationDirectoryManager.Core.Localization.Strings;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>
/// Row display data for a document in the documents main view.
/// </summary>
public sealed partial class DocumentRowViewModel : ObservableObject
{
    /// <summary>
    /// These four fields are the only state that changes after construction, and every observable
    /// status property is derived from them.
    /// </summary>
    private ProcessingStatus _status;
    private int? _confidence;
    /// <summary>
    /// Starts at 0 until a progress report arrives; ProgressLabel shows at least 1, so a running
    /// row never reads "0 of N".
    /// </summary>
    private int _progressUnit;
    private int _progressTotal;

    public DocumentRowViewModel(Document document, DocumentSearchHit? hit, string? thumbnailPath)
    {
        System.ArgumentNullException.ThrowIfNull(document);

        Id = document.Id;
        Kind = document.Kind;
        Title = document.Title;
        IsDeleted = document.IsDeleted;
        HasOriginal = document.HasOriginal;
        PageCount = document.PageCount;
        DocumentDate = document.DocumentDate;
        CreatedAtUtc = document.CreatedAtUtc;

        // First person as the headline; the count of extras is shown separately.
        // The full list goes into the tooltip.
        PersonName = document.People.Count > 0 ? document.People[0].DisplayName : null;
        // Example: three people give 2 extras; no people gives -1, which is clamped to 0.
        ExtraPeopleCount = document.People.Count - 1 > 0 ? document.People.Count - 1 : 0;
        PeopleTooltip = string.Join(", ", document.People.Select(p => p.DisplayName));

        Tags = document.Tags;
        ThumbnailPath = thumbnailPath;
        ProcessingError = document.ProcessingError;

        _status = document.Status;
        _confidence = document.OcrMeanConfidence;
        // Seeded from the page count so that a row which switches to Running before any report
        // still shows a total.
        _progressTotal = document.PageCount;

        // A hit with an empty snippet counts as no hit, so Snippet stays null, BestUnit stays 0
        // and WhereText stays empty.
        if (hit != null && hit.Snippet.Count > 0)
        {
            Snippet = hit.Snippet;
            BestUnit = hit.BestUnit;
            // If the hit carries no label of its own, one is built from the kind's long unit name
            // and the unit number.
            string unitLabel = hit.BestUnitLabel
                ?? string.Format(Strings.DocumentUnitLabelFormat, DocumentKindDisplay.UnitLong(Kind),
                    hit.BestUnit);
            // Example: 4 hit units format the "more" text with 3; a single hit unit adds an empty
            // string.
            string more = hit.HitUnitCount > 1
                ? string.Format(Strings.DocumentMoreUnitsFormat, hit.HitUnitCount - 1)
                : "";
            WhereText = string.Format(Strings.DocumentSnippetWhereFormat, unitLabel, more);
        }

        // Runs last because it reads _status, _confidence and _progressTotal, and the tooltip also
        // reads the properties set above.
        RecomputeStatus();
    }

    public int Id { get; }
    public DocumentKind Kind { get; }
    public string Title { get; }
    public bool IsDeleted { get; }
    public bool HasOriginal { get; }
    public int PageCount { get; }
    public DateOnly? DocumentDate { get; }
    public System.DateTime CreatedAtUtc { get; }

    public string? PersonName { get; }
    public int ExtraPeopleCount { get; }
    public string? PeopleTooltip { get; }
    public IReadOnlyList<Tag> Tags { get; }
    public string? ThumbnailPath { get; }

    /// <summary>Set when the last processing attempt failed.</summary>
    public string? ProcessingError { get; private set; }

    public AppIcon KindIcon => DocumentKindDisplay.Icon(Kind);
    public string KindLabel => DocumentKindDisplay.Label(Kind);

    public bool HasThumbnail => ThumbnailPath != null;
    public bool HasPerson => !string.IsNullOrWhiteSpace(PersonName);
    public bool HasExtraPeople => ExtraPeopleCount > 0;
    public string ExtraPeopleText => HasExtraPeople
        ? string.Format(CultureInfo.CurrentCulture, Strings.DocumentMorePeopleFormat, ExtraPeopleCount)
        : "";
    public bool HasTags => Tags.Count > 0;

    /// <summary>
    /// A fixed day.month.year pattern is used, so the date shape does not follow the culture's
    /// short date pattern.
    /// </summary>
    public string DateText => DocumentDate?.ToString("dd.MM.yyyy") ?? "";
    public bool HasDate => DocumentDate.HasValue;
    public bool HasMultipleUnits => PageCount > 1;
    public string UnitCountText => HasMultipleUnits
        ? $"{PageCount} {DocumentKindDisplay.UnitShort(Kind)}"
        : "";

    // --- Search result payload -------------------------------------------

    public IReadOnlyList<SnippetSegment>? Snippet { get; }
    public bool HasSnippet => Snippet != null && Snippet.Count > 0;
    public int BestUnit { get; }
    public string WhereText { get; } = "";

    // --- Status (observable) ---------------------------------------------

    [ObservableProperty] public partial bool PillIsGood { get; private set; }
    [ObservableProperty] public partial bool PillIsAvg { get; private set; }
    [ObservableProperty] public partial bool PillIsBelow { get; private set; }
    [ObservableProperty] public partial bool PillIsLimited { get; private set; }
    [ObservableProperty] public partial bool PillIsSpecial { get; private set; }

    [ObservableProperty] public partial string StatusText { get; private set; } = "";
    [ObservableProperty] public partial AppIcon StatusIcon { get; private set; }
    [ObservableProperty] public partial bool ShowStatusPill { get; private set; }
    [ObservableProperty] public partial string TooltipDetails { get; private set; } = "";

    /// <summary>
    /// Always runs a full recompute, so the pill flags and icon switch to Running even if the row
    /// was Done or Failed.
    /// </summary>
    public void SetRunning(int unit, int total)
    {
        _status = ProcessingStatus.Running;
        _progressUnit = unit;
        _progressTotal = total;
        RecomputeStatus();
    }

    public void ApplyProgress(int unit, int total)
    {
        _progressUnit = unit;
        _progressTotal = total;
        // On the first report for a row that is not yet Running, a full recompute flips the flags
        // and icon. Later reports leave those unchanged and only refresh the text.
        if (_status != ProcessingStatus.Running)
        {
            _status = ProcessingStatus.Running;
            RecomputeStatus();
            return;
        }
        // StatusText is assigned before the tooltip is rebuilt because BuildTooltipDetails reads
        // it.
        StatusText = ProgressLabel();
        TooltipDetails = BuildTooltipDetails();
    }

    private string ProgressLabel()
    {
        // A zero or negative total, such as an unknown page count, falls back to the plain running
        // label.
        if (_progressTotal <= 0)
        {
            return Strings.DocumentStatusRunning;
        }
        // Example: unit 0 of 5 is shown as 1 of 5, and unit 3 of 5 stays 3 of 5.
        int current = System.Math.Max(_progressUnit, 1);
        return string.Format(Strings.DocumentStatusRunningProgressFormat, current, _progressTotal);
    }

    private void RecomputeStatus()
    {
        // Quality cutoff: < 70 = low quality.
        bool lowQuality = _status == ProcessingStatus.Done && _confidence is < 70;

        PillIsGood = _status == ProcessingStatus.Done && !lowQuality;
        PillIsAvg = lowQuality;
        PillIsBelow = _status == ProcessingStatus.Failed;
        PillIsLimited = _status == ProcessingStatus.Pending;
        // For Done, Failed, Pending and Running, exactly one of these five flags ends up true.
        PillIsSpecial = _status == ProcessingStatus.Running;

        (AppIcon icon, string text) = _status switch
        {
            ProcessingStatus.Pending => (AppIcon.Circle, Strings.DocumentStatusPending),
            ProcessingStatus.Running => (AppIcon.ArrowSync, ProgressLabel()),
            ProcessingStatus.Failed => (AppIcon.DismissCircle, Strings.DocumentStatusFailed),
            _ => lowQuality
                ? (AppIcon.CheckmarkCircle, Strings.DocumentStatusDoneLowQuality)
                : (AppIcon.CheckmarkCircle, Strings.DocumentStatusDone),
        };
        StatusIcon = icon;
        StatusText = text;
        // The pill is hidden only for a good result, so low quality, failure, pending and running
        // all stay visible.
        ShowStatusPill = !PillIsGood;
        TooltipDetails = BuildTooltipDetails();
    }

    private string BuildTooltipDetails()
    {
        var headerParts = new List<string> { KindLabel };
        if (HasDate)
        {
            headerParts.Add(DateText);
        }
        if (HasMultipleUnits)
        {
            headerParts.Add(UnitCountText);
        }

        // The header line joins kind, date and unit count with a middle dot, for example kind
        // label · date · 3 pages.
        var parts = new List<string> { string.Join(" · ", headerParts) };
        if (!HasOriginal)
        {
            parts.Add(Strings.DocumentTextOnlyLong);
        }
        // PeopleTooltip is an empty string when there are no people, so this line is skipped.
        if (PeopleTooltip is { Length: > 0 } people)
        {
            parts.Add(string.Format(Strings.DocumentHeaderPeopleFormat, people));
        }
        if (HasTags)
        {
            parts.Add(string.Format(Strings.DocumentHeaderTagsFormat,
                string.Join(", ", Tags.Select(t => t.Name))));
        }

        // The error is appended only for a Failed status with a non-blank message, so a leftover
        // error does not show while the document is running or done.
        string statusLine = _status == ProcessingStatus.Failed && !string.IsNullOrWhiteSpace(ProcessingError)
            ? StatusText + " — " + ProcessingError
            : StatusText;
        parts.Add(string.Format(Strings.DocumentTooltipStatusFormat, statusLine));
        // Each part becomes its own tooltip line.
        return string.Join("\n", parts);
    }
}
