/*
 * Keeps a list of report file paths and their passwords, asks the import service to scan all of
 * them, and turns the preview into one section per file with a view model for each report row.
 * Every change to a row's action or a file's decision rebuilds the decisions and asks the service
 * to project them. The projection refreshes each row's outcome and the issue counts that gate the
 * import. Import commits the same decisions on a worker thread and then calls back to the shell.
 * Clear drops the files, passwords and scan together.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using ExcelDataReader.Exceptions;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>What an import wrote, as the result card shows it.</summary>
public sealed record MonthlyReportImportResult(int SavedReports, int SavedFields, int Skipped, IReadOnlyList<MonthlyReportRowFailure> Failures);

/// <summary>
/// The monthly-report import page: filled sheets (Excel or the PDF form; a protected file asks
/// for its password) are read into one section per file, each row matched to a publisher; the
/// rows that are ready are written into the month of each file. The shell is told afterwards.
/// </summary>
public sealed partial class MonthlyReportImportViewModel : ObservableObject
{
    private readonly IMonthlyReportImportService _importService;
    private readonly IDialogService _dialogService;
    private readonly IActiveServiceYearProvider _activeYearProvider;
    private readonly Func<MonthlyReportImportSummary, Task> _onImported;
    /// <summary>
    /// Paths added so far. Every scan reads all of them again.
    /// </summary>
    private readonly List<string> _paths = [];
    /// <summary>
    /// Passwords by exact path. They are kept across rescans and handed to every scan.
    /// </summary>
    private readonly Dictionary<string, string> _passwords = new(StringComparer.Ordinal);
    private MonthlyReportScanResult? _scan;

    public MonthlyReportImportViewModel(
        IMonthlyReportImportService importService,
        IDialogService dialogService,
        IActiveServiceYearProvider activeYearProvider,
        Func<MonthlyReportImportSummary, Task> onImported)
    {
        ArgumentNullException.ThrowIfNull(importService);
        ArgumentNullException.ThrowIfNull(dialogService);
        ArgumentNullException.ThrowIfNull(activeYearProvider);
        ArgumentNullException.ThrowIfNull(onImported);
        _importService = importService;
        _dialogService = dialogService;
        _activeYearProvider = activeYearProvider;
        _onImported = onImported;
    }

    public ObservableCollection<MonthlyReportFileSectionViewModel> Sections { get; } = [];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsEmpty), nameof(HasRows))]
    private bool _isImporting;

    [ObservableProperty] private int _progressPercent;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasResult), nameof(HasFailures), nameof(IsEmpty), nameof(HasRows))]
    private MonthlyReportImportResult? _result;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(AllRowsMatchedHidden))]
    private bool _hideMatchedRows;

    public bool HasResult => Result is not null;
    public bool HasFailures => Result is { Failures.Count: > 0 };
    /// <summary>
    /// HasRows and IsEmpty are both false while importing or once a result is set, so the result
    /// card takes the table's place.
    /// </summary>
    public bool HasRows => Sections.Count > 0 && !IsImporting && !HasResult;
    public bool IsEmpty => Sections.Count == 0 && !IsImporting && !HasResult;
    public string HideMatchedRowsLabel => "Ukryj dopasowane wiersze";
    /// <summary>
    /// True only when hiding is on and every section's visible list ended up empty.
    /// </summary>
    public bool AllRowsMatchedHidden => HideMatchedRows && Sections.Count > 0 && Sections.All(s => s.VisibleRows.Count == 0);

    private IEnumerable<MonthlyReportRowViewModel> Rows => Sections.SelectMany(s => s.AllRows);
    public int RowCount => Rows.Count();
    /// <summary>
    /// A row counts as to be written only when it is ready and not skipped.
    /// </summary>
    public int ToWriteCount => Rows.Count(r => r.IsReady && !r.IsSkipped);
    public int SkippedCount => Rows.Count(r => r.IsSkipped);

    /// <summary>Rows without a publisher, plus files whose year or month is still unknown.</summary>
    public int IssueCount => Rows.Count(r => r.IsBlocked) + Sections.Count(s => !s.IsYearMonthResolved);
    public bool HasIssues => IssueCount > 0;
    public string ImportBlockedHint => string.Format(Strings.NeedsFixesCountFormat, IssueCount);

    [RelayCommand]
    private async Task PickFilesAsync()
    {
        var picked = await _dialogService.OpenMonthlyReportFilesAsync(Strings.MonthlyReportImportPageTitle);
        if (picked.Count > 0)
            await AddPathsAsync(picked);
    }

    /// <summary>Adds the files (dropped or picked) and reads all of them again.</summary>
    public async Task AddPathsAsync(IReadOnlyList<string> paths)
    {
        // Paths already listed are not added twice; the comparison ignores case.
        foreach (var path in paths.Where(p => !_paths.Contains(p, StringComparer.OrdinalIgnoreCase)))
            _paths.Add(path);
        // A new file set drops any earlier result, so the table shows again.
        Result = null;
        // Each pass rescans every file with the passwords known so far. A password request is
        // answered and the scan retried, until the scan succeeds or fails with a read error.
        while (true)
        {
            try
            {
                _scan = _importService.Scan(_paths, _passwords);
                break;
            }
            catch (MonthlyReportPasswordRequiredException ex)
            {
                var password = await _dialogService.ShowPasswordPromptAsync(Strings.MonthlyReportImportPageTitle, ex.Message);
                // An empty or cancelled prompt drops that file and rescans the rest.
                if (string.IsNullOrEmpty(password))
                {
                    _paths.Remove(ex.FilePath);
                    continue;
                }

                _passwords[ex.FilePath] = password;
            }
            catch (Exception ex) when (ex is MonthlyReportFormatException or IOException or InvalidOperationException or ExcelReaderException)
            {
                // For these read and format errors the whole file list is dropped, so the user
                // starts again. Other exceptions are not caught here.
                await _dialogService.ShowErrorAsync(Strings.ImportErrorTitle, string.Format(Strings.ImportReportsErrorMessageFormat, ex.Message));
                _paths.Clear();
                _scan = null;
                break;
            }
        }

        BuildSections();
    }

    private void BuildSections()
    {
        Sections.Clear();
        if (_scan is not null)
        {
            var year = _activeYearProvider.ActiveYear;
            foreach (var file in _scan.Preview.Files)
            {
                // Rows belong to a section when their source file matches the file's.
                var rows = _scan.Preview.Rows.Where(r => r.SourceFile == file.SourceFile)
                    .Select(r => Watch(new MonthlyReportRowViewModel(r, _scan.Preview.KnownPublishers))).ToList();
                // A file without a year takes the active year, and one without a month takes 0.
                // The two flags tell the section whether each value came from the file.
                var section = new MonthlyReportFileSectionViewModel(file.SourceFile, file.GroupLabel, rows, MonthlyReportColumns.MonthNames,
                    file.Year ?? year, file.MonthOrdinal ?? 0, file.Year is not null, file.MonthOrdinal is not null);
                section.FileDecisionChanged += (_, _) => RaiseCounts();
                Sections.Add(section);
            }
        }

        // Filtering runs first, so VisibleRows are filled before the counts and
        // AllRowsMatchedHidden are raised.
        ApplyFilter();
        RaiseCounts();
    }

    private MonthlyReportRowViewModel Watch(MonthlyReportRowViewModel row)
    {
        row.PropertyChanged += (_, e) =>
        {
            // Only a change of the chosen action alters the decisions, so only that change
            // refreshes the projection.
            if (e.PropertyName == nameof(MonthlyReportRowViewModel.SelectedAction))
                RaiseCounts();
        };
        return row;
    }

    partial void OnHideMatchedRowsChanged(bool value) => ApplyFilter();

    private void ApplyFilter()
    {
        foreach (var section in Sections)
        {
            section.VisibleRows.Clear();
            foreach (var row in section.AllRows.Where(r => !HideMatchedRows || r.Status != MonthlyReportMatchStatus.Matched))
                section.VisibleRows.Add(row);
        }

        OnPropertyChanged(nameof(AllRowsMatchedHidden));
    }

    private void RaiseCounts()
    {
        if (_scan is not null)
        {
            // Projects the current decisions through the service and gives each row its outcome by
            // row id. A row missing from the projection gets null.
            var projected = _importService.Project(_scan.Session, BuildDecisions()).Rows.ToDictionary(r => r.RowId);
            foreach (var row in Rows)
                row.Projected = projected.GetValueOrDefault(row.Row.RowId);
        }

        foreach (var section in Sections)
            section.IssueCount = section.AllRows.Count(r => r.IsBlocked) + (section.IsYearMonthResolved ? 0 : 1);
        foreach (var name in new[] { nameof(HasRows), nameof(IsEmpty), nameof(RowCount), nameof(ToWriteCount), nameof(SkippedCount),
                     nameof(IssueCount), nameof(HasIssues), nameof(ImportBlockedHint) })
            OnPropertyChanged(name);
        // CanImport reads HasIssues, which is computed, so the command is refreshed here.
        ImportCommand.NotifyCanExecuteChanged();
    }

    /// <summary>The decisions: each file's year and month, each ready row's target.</summary>
    internal MonthlyReportDecisions BuildDecisions() => new(
        Sections.Select(s => s.ToFileDecision()).OfType<MonthlyReportFileDecision>().ToList(),
        Rows.Select(r => r.ToDecision()).OfType<MonthlyReportRowDecision>().ToList());

    /// <summary>
    /// Import needs a scan, no open issues and no import already running.
    /// </summary>
    private bool CanImport() => _scan is not null && !HasIssues && !IsImporting;

    [RelayCommand(CanExecute = nameof(CanImport))]
    private async Task ImportAsync()
    {
        if (_scan is null)
            return;
        IsImporting = true;
        ProgressPercent = 0;
        try
        {
            // Session and decisions are taken on the UI thread before Task.Run, so the worker
            // never reads the observable collections.
            var session = _scan.Session;
            var decisions = BuildDecisions();
            var summary = await Task.Run(() => _importService.Commit(session, decisions));
            // No intermediate progress is reported, so the bar jumps to 100 when the commit
            // returns.
            ProgressPercent = 100;
            Result = new MonthlyReportImportResult(summary.RowsWritten, summary.FieldsWritten, summary.Skipped, summary.Failures);
            // The callback runs after Result is set. If the callback throws, the error is shown
            // but the result stays.
            await _onImported(summary);
        }
        catch (Exception ex)
        {
            await _dialogService.ShowErrorAsync(Strings.ImportErrorTitle, string.Format(Strings.ImportReportsErrorMessageFormat, ex.Message));
        }
        finally
        {
            IsImporting = false;
        }
    }

    /// <summary>The write runs as one database save and cannot be stopped halfway.</summary>
    [RelayCommand]
    private void CancelImport()
    {
    }

    [RelayCommand]
    private void ExpandAll()
    {
        foreach (var section in Sections)
            section.Collapsed = false;
    }

    [RelayCommand]
    private void CollapseAll()
    {
        foreach (var section in Sections)
            section.Collapsed = true;
    }

    [RelayCommand]
    private void Clear()
    {
        // Passwords are cleared together with the paths, so a file added later with the same path
        // is asked for again.
        _paths.Clear();
        _passwords.Clear();
        _scan = null;
        Result = null;
        // With no scan, the rebuild empties the sections and resets every count.
        BuildSections();
    }

    [RelayCommand]
    private void ImportNext() => Clear();
}
