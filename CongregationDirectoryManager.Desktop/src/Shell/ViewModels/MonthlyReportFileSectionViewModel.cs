using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>
/// One source file's section in the congregation preview — a collapsible header (caret + group label + "x of
/// n matched", click to collapse/expand) over that file's rows. A file whose name didn't give the year or month
/// gets an inline correction hint, with a year text box (valid 2001–2099) and a month picker.
/// </summary>
public sealed partial class MonthlyReportFileSectionViewModel : ObservableObject
{
    private const int MinYear = 2001;
    private const int MaxYear = 2099;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CaretIcon))]
    private bool _collapsed;

    /// <summary>
    /// This holds the last valid year, while YearText may hold invalid input.
    /// </summary>
    private int _year;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(YearValid))]
    [NotifyPropertyChangedFor(nameof(IsYearMonthResolved))]
    private string _yearText;
    // -1 = not chosen yet (only when the month wasn't parsed from the name).
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MonthSelected))]
    [NotifyPropertyChangedFor(nameof(IsYearMonthResolved))]
    private int _selectedMonthIndex;

    /// <summary>Number of rows of this file that still need fixes.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsReady))]
    [NotifyPropertyChangedFor(nameof(BlockedLabel))]
    private int _issueCount;

    public ObservableCollection<MonthlyReportRowViewModel> VisibleRows { get; } = [];

    public MonthlyReportFileSectionViewModel(
        string sourceFile,
        string groupLabel,
        IReadOnlyList<MonthlyReportRowViewModel> allRows,
        IReadOnlyList<string> months,
        int year,
        int monthOrdinal,
        bool yearParsed,
        bool monthParsed)
    {
        // SourceFile must be set before GroupLabel, because the fallback reads FileName, which is
        // derived from SourceFile.
        SourceFile = sourceFile;
        GroupLabel = string.IsNullOrWhiteSpace(groupLabel) ? FileName : groupLabel;
        AllRows = allRows;
        Months = months;
        // The year is clamped so the text box starts valid. For example, 1999 shows as 2001.
        _year = Math.Clamp(year, MinYear, MaxYear);
        _yearText = _year.ToString(System.Globalization.CultureInfo.InvariantCulture);
        // Math.Clamp throws when months is empty, because max becomes -1, so a parsed month needs
        // a non-empty list.
        _selectedMonthIndex = monthParsed ? Math.Clamp(monthOrdinal, 0, months.Count - 1) : -1;
        // Fixed at construction, so the hint stays visible after the user fills in the year and
        // month.
        ShowCorrectionHint = !yearParsed || !monthParsed;
        Total = allRows.Count;
        // Counted once, so later status changes to rows do not update this count.
        MatchedCount = allRows.Count(r => r.Status == MonthlyReportMatchStatus.Matched);
    }

    /// <summary>Raised when this file's chosen year or month changes through a user edit.</summary>
    public event EventHandler? FileDecisionChanged;

    public string SourceFile { get; }
    public string GroupLabel { get; }
    public string FileName => Path.GetFileName(SourceFile);
    public IReadOnlyList<MonthlyReportRowViewModel> AllRows { get; }
    public IReadOnlyList<string> Months { get; }

    public int MatchedCount { get; }
    public int Total { get; }
    public string CountLabel => string.Format(Strings.MatchedCountFormat, MatchedCount, Total);

    public bool ShowCorrectionHint { get; }

    public AppIcon CaretIcon => Collapsed ? AppIcon.CaretRight : AppIcon.CaretDown;

    /// <summary>Whether the year text is a valid year (2001–2099).</summary>
    public bool YearValid => TryParseYear(YearText, out _);

    public bool MonthSelected => SelectedMonthIndex >= 0;

    /// <summary>Year and month both resolved.</summary>
    public bool IsYearMonthResolved => YearValid && MonthSelected;

    public bool IsReady => IssueCount == 0;
    public string BlockedLabel => string.Format(Strings.NeedsFixesCountFormat, IssueCount);

    [RelayCommand]
    private void Toggle() => Collapsed = !Collapsed;

    public MonthlyReportFileDecision? ToFileDecision()
    {
        if (!IsYearMonthResolved) return null;
        return new MonthlyReportFileDecision(SourceFile, _year, Math.Clamp(SelectedMonthIndex, 0, Months.Count - 1));
    }

    private static bool TryParseYear(string? text, out int year)
    {
        year = 0;
        // NumberStyles.None accepts digits only, so "+2024" or "2,024" fail; surrounding spaces
        // are handled by Trim.
        if (!int.TryParse((text ?? "").Trim(), System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out var y))
            return false;
        if (y < MinYear || y > MaxYear) return false;
        year = y;
        return true;
    }

    partial void OnYearTextChanged(string oldValue, string newValue)
    {
        if (TryParseYear(newValue, out var parsed))
        {
            // Raise only on a real change (a new year, or a return from an invalid one): editing
            // " 2024" to "2024" trims to the same year and raises nothing.
            if (parsed != _year || !TryParseYear(oldValue, out _))
            {
                _year = parsed;
                FileDecisionChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        else
        {
            // Even though _year keeps its last valid value, an unparseable or out-of-range year
            // makes ToFileDecision return null, so listeners are still told to re-query.
            FileDecisionChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    partial void OnSelectedMonthIndexChanged(int value) =>
        FileDecisionChanged?.Invoke(this, EventArgs.Empty);
}
