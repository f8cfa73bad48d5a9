/*
 * Drives the attendance page of the service year held by the year provider. Reload rebuilds the
 * twelve month options and resets the history year; choosing a month loads its meeting rows and
 * manual-total editors from the service. Each row save or manual commit calls RefreshSummaries,
 * which rebuilds the year summary and copies the selected month's figures out of it. The history
 * year steps on its own between earlier years with data and the active year, and each step
 * rebuilds only the yearly table. An active-year change runs Reload again.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;

/// <summary>
/// Meeting attendance of the active service year: one month's meetings (or its manual totals),
/// the month summary, and the yearly summary of a history year.
/// </summary>
public sealed partial class MeetingAttendanceViewModel : ObservableObject
{
    private readonly IMeetingAttendanceService _service;
    private readonly IActiveServiceYearProvider _activeYear;
    private readonly IStatusReporter _status;
    /// <summary>
    /// The latest summary built for the active year; LoadMonth reads the selected month from it to
    /// seed the manual editors, so it must be rebuilt before they are created.
    /// </summary>
    private MeetingYearSummary? _current;

    public MeetingAttendanceViewModel(
        IMeetingAttendanceService service, IActiveServiceYearProvider activeYear, IStatusReporter status)
    {
        ArgumentNullException.ThrowIfNull(service);
        ArgumentNullException.ThrowIfNull(activeYear);
        ArgumentNullException.ThrowIfNull(status);
        _service = service;
        _activeYear = activeYear;
        _status = status;
        // Each active-year change rebuilds the months, the history year and the loaded month.
        _activeYear.ActiveYearChanged += (_, _) => Reload();
        Reload();
    }

    /// <summary>
    /// Read from the provider on each access instead of being stored, so every method sees the
    /// current year.
    /// </summary>
    public int Year => _activeYear.ActiveYear;

    [ObservableProperty]
    public partial IReadOnlyList<AttendanceMonthOption> Months { get; private set; } = [];

    [ObservableProperty]
    public partial AttendanceMonthOption? SelectedMonth { get; set; }

    [ObservableProperty]
    public partial IReadOnlyList<EditableMeetingViewModel> MidweekMeetings { get; private set; } = [];

    [ObservableProperty]
    public partial IReadOnlyList<EditableMeetingViewModel> WeekendMeetings { get; private set; } = [];

    /// <summary>The month is entered as monthly totals instead of meeting by meeting.</summary>
    [ObservableProperty]
    public partial bool IsManualEntry { get; set; }

    [ObservableProperty]
    public partial ManualMeetingTotalsViewModel? ManualMidweek { get; private set; }

    [ObservableProperty]
    public partial ManualMeetingTotalsViewModel? ManualWeekend { get; private set; }

    [ObservableProperty]
    public partial MeetingTypeSummary MidweekSummary { get; private set; } = MeetingTypeSummary.Blank;

    [ObservableProperty]
    public partial MeetingTypeSummary WeekendSummary { get; private set; } = MeetingTypeSummary.Blank;

    /// <summary>The service year whose yearly summary is shown; starts at the active year.</summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PreviousHistoryYearCommand), nameof(NextHistoryYearCommand))]
    public partial int HistoryYear { get; private set; }

    [ObservableProperty]
    public partial MeetingYearSummary? YearSummary { get; private set; }

    /// <summary>Rebuilds everything for the active year, landing on its first month.</summary>
    public void Reload()
    {
        int year = Year;
        // A year of 0 or below gives no months, so SelectedMonth ends up null and LoadMonth blanks
        // the page.
        Months = year <= 0
            ? []
            : Enumerable.Range(0, 12).Select(o => new AttendanceMonthOption(o, MonthLabel(year, o))).ToList();
        // The generated setter runs RefreshYearSummary only when the value differs from the
        // current one.
        HistoryYear = year;
        // Lands on the month just finished when it lies in the year.
        int ordinal = ServiceMonthCalendar.OrdinalFor(DateTime.Today.AddMonths(-1), year) ?? 0;
        // Clearing first makes the next assignment a real change even when an equal month is
        // chosen again, so LoadMonth always runs. When last month lies outside the year,
        // OrdinalFor gives null and ordinal 0 picks the first month; with no months the second
        // assignment stays null and the clear has already blanked the page.
        SelectedMonth = null;
        SelectedMonth = Months.ElementAtOrDefault(ordinal);
    }

    partial void OnSelectedMonthChanged(AttendanceMonthOption? value) => LoadMonth();

    partial void OnHistoryYearChanged(int value) => RefreshYearSummary();

    private void LoadMonth()
    {
        // Without a month or a valid year every list, editor and summary is reset, so nothing from
        // the previous year stays bound.
        if (SelectedMonth is not { } month || Year <= 0)
        {
            MidweekMeetings = WeekendMeetings = [];
            ManualMidweek = ManualWeekend = null;
            MidweekSummary = WeekendSummary = MeetingTypeSummary.Blank;
            return;
        }

        try
        {
            // Each row gets RefreshSummaries as its saved callback, so every successful row save
            // updates the month and year figures.
            var rows = _service.GetMonthMeetings(Year, month.Ordinal)
                .Select(s => new EditableMeetingViewModel(s, Year, _service, _status, RefreshSummaries))
                .ToList();
            MidweekMeetings = rows.Where(r => r.MeetingType == MeetingType.Midweek).ToList();
            WeekendMeetings = rows.Where(r => r.MeetingType == MeetingType.Weekend).ToList();
            IsManualEntry = _service.IsMonthManual(Year, month.Ordinal);
            // Must run before the manual editors are built, since they start from _current; if the
            // build fails, _current can be stale or null and the editors fall back to Blank.
            RefreshSummaries();
            var summary = _current?.Months[month.Ordinal];
            ManualMidweek = new ManualMeetingTotalsViewModel(
                _service, _status, Year, month.Ordinal, MeetingType.Midweek, summary?.Midweek ?? MeetingTypeSummary.Blank);
            ManualWeekend = new ManualMeetingTotalsViewModel(
                _service, _status, Year, month.Ordinal, MeetingType.Weekend, summary?.Weekend ?? MeetingTypeSummary.Blank);
            // Each month load creates new editors, and each new editor is watched so its commits
            // refresh the summaries.
            ManualMidweek.PropertyChanged += OnManualChanged;
            ManualWeekend.PropertyChanged += OnManualChanged;
        }
        catch (Exception ex)
        {
            _status.Report(StatusSeverity.Error, ex.Message);
        }
    }

    private async void OnManualChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only an AverageDisplay change with a commit task counts; awaiting the task first makes
        // the rebuilt summary include the totals just stored.
        if (e.PropertyName == nameof(ManualMeetingTotalsViewModel.AverageDisplay)
            && sender is ManualMeetingTotalsViewModel { LastAutoCommitTask: { } save })
        {
            await save;
            RefreshSummaries();
        }
    }

    /// <summary>Recomputes the selected month's summary and the history year's table.</summary>
    public void RefreshSummaries()
    {
        // With no active year there is no table to show.
        if (Year <= 0)
        {
            YearSummary = null;
            return;
        }

        try
        {
            // One build serves both the month figures and, when HistoryYear equals the active
            // year, the yearly table, so that case queries the service once.
            var current = _current = _service.BuildYearSummary(Year);
            if (SelectedMonth is { } month)
            {
                MidweekSummary = current.Months[month.Ordinal].Midweek;
                WeekendSummary = current.Months[month.Ordinal].Weekend;
            }

            YearSummary = HistoryYear == Year ? current : _service.BuildYearSummary(HistoryYear);
        }
        catch (Exception ex)
        {
            _status.Report(StatusSeverity.Error, ex.Message);
        }
    }

    private void RefreshYearSummary()
    {
        // A history year of 0 or below builds nothing here; RefreshSummaries is what clears the
        // table.
        if (HistoryYear > 0)
        {
            YearSummary = _service.BuildYearSummary(HistoryYear);
        }
    }

    /// <summary>
    /// Enabled only when the service finds an earlier year with data; the command re-checks this
    /// after every HistoryYear change.
    /// </summary>
    private bool CanGoPreviousHistoryYear() => HistoryYear > 0 && _service.ResolvePreviousYearWithData(HistoryYear) is not null;

    /// <summary>Steps back to the closest earlier service year that holds attendance.</summary>
    [RelayCommand(CanExecute = nameof(CanGoPreviousHistoryYear))]
    private void PreviousHistoryYear()
    {
        if (_service.ResolvePreviousYearWithData(HistoryYear) is { } previous)
        {
            HistoryYear = previous;
        }
    }

    /// <summary>
    /// Forward steps stop at the active year: history 2024 with active year 2026 allows two steps.
    /// They simply add one, so unlike backward steps they do not skip years without data.
    /// </summary>
    private bool CanGoNextHistoryYear() => HistoryYear < Year;

    [RelayCommand(CanExecute = nameof(CanGoNextHistoryYear))]
    private void NextHistoryYear() => HistoryYear++;

    /// <summary>"Wrzesień 2025" for ordinal 0 of service year 2026.</summary>
    internal static string MonthLabel(int serviceYear, int ordinal)
    {
        // Only the calendar year is taken; the month name comes from the ordinal, so the label's
        // year follows the calendar month and can differ from the service year.
        var (calendarYear, _) = MeetingScheduleScaffold.CalendarMonthOf(serviceYear, ordinal);
        return ServiceMonthNames.Map[ServiceMonthOrdinal.FromOrdinal(ordinal)] + " "
            + calendarYear.ToString(CultureInfo.InvariantCulture);
    }
}
