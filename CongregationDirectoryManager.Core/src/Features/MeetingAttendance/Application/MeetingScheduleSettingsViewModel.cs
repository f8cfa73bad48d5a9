/*
 * Edits the meeting weekdays and start times of the active service year's two seasons. Load reads
 * the stored schedule, or the default when there is no active year, into two season editors;
 * SaveAsync turns the editors back into templates and stores them, keeping one arrangement for
 * both seasons when IsUniform is set. Load runs again on each active-year change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;

/// <summary>A weekday with its display name, for the meeting-day dropdowns.</summary>
public sealed record MeetingDayOption(DayOfWeek Day, string Label)
{
    /// <summary>
    /// Built once, in MondayFirst order, and shared by every meeting-day dropdown.
    /// </summary>
    public static IReadOnlyList<MeetingDayOption> All { get; } =
        MeetingDayNames.MondayFirst.Select(d => new MeetingDayOption(d, MeetingDayNames.Label(d))).ToList();

    /// <summary>
    /// First throws when no option holds the day, so a template day missing from MondayFirst makes
    /// the editor's construction fail.
    /// </summary>
    public static MeetingDayOption For(DayOfWeek day) => All.First(o => o.Day == day);
}

/// <summary>The editable days and times of one season of the meeting schedule.</summary>
public sealed partial class MeetingSeasonEditor : ObservableObject
{
    public MeetingSeasonEditor(MeetingScheduleTemplate template)
    {
        MidweekDay = MeetingDayOption.For(template.MidweekDay);
        MidweekTime = template.MidweekTime.ToTimeSpan();
        WeekendDay = MeetingDayOption.For(template.WeekendDay);
        WeekendTime = template.WeekendTime.ToTimeSpan();
    }

    [ObservableProperty]
    public partial MeetingDayOption MidweekDay { get; set; }

    /// <summary>
    /// Null once the time picker is cleared; ToTemplate then takes the default time.
    /// </summary>
    [ObservableProperty]
    public partial TimeSpan? MidweekTime { get; set; }

    [ObservableProperty]
    public partial MeetingDayOption WeekendDay { get; set; }

    [ObservableProperty]
    public partial TimeSpan? WeekendTime { get; set; }

    /// <summary>
    /// Each cleared time falls back to its own default: MidweekTime null with WeekendTime 11:00
    /// gives 18:30 and 11:00.
    /// </summary>
    public MeetingScheduleTemplate ToTemplate() => new(
        MidweekDay.Day,
        TimeOnly.FromTimeSpan(MidweekTime ?? MeetingScheduleTemplate.Default.MidweekTime.ToTimeSpan()),
        WeekendDay.Day,
        TimeOnly.FromTimeSpan(WeekendTime ?? MeetingScheduleTemplate.Default.WeekendTime.ToTimeSpan()));
}

/// <summary>
/// Settings section for the active service year's meeting schedule, which decides the meeting
/// dates each attendance month scaffolds.
/// </summary>
public sealed partial class MeetingScheduleSettingsViewModel : ObservableObject
{
    private readonly IMeetingScheduleService _schedule;
    private readonly IActiveServiceYearProvider _activeYear;
    private readonly IStatusReporter _status;

    public MeetingScheduleSettingsViewModel(
        IMeetingScheduleService schedule, IActiveServiceYearProvider activeYear, IStatusReporter status)
    {
        ArgumentNullException.ThrowIfNull(schedule);
        ArgumentNullException.ThrowIfNull(activeYear);
        ArgumentNullException.ThrowIfNull(status);
        _schedule = schedule;
        _activeYear = activeYear;
        _status = status;
        // Each active-year change reloads the editors from that year's schedule.
        _activeYear.ActiveYearChanged += (_, _) => Load();
        Load();
    }

    /// <summary>
    /// The same shared list as MeetingDayOption.All, so the dropdown items are the options the
    /// editors pick from.
    /// </summary>
    public IReadOnlyList<MeetingDayOption> Days => MeetingDayOption.All;

    public int Year => _activeYear.ActiveYear;

    [ObservableProperty]
    public partial MeetingSeasonEditor SeptemberToDecember { get; private set; }

    [ObservableProperty]
    public partial MeetingSeasonEditor JanuaryToAugust { get; private set; }

    /// <summary>Both seasons use the September–December arrangement.</summary>
    [ObservableProperty]
    public partial bool IsUniform { get; set; }

    /// <summary>Reads the active year's stored schedule (or the default one).</summary>
    public void Load()
    {
        // A year of 0 or below has no stored schedule, so the default fills the editors.
        var schedule = Year > 0 ? _schedule.GetSchedule(Year) : MeetingSchedule.Default;
        // New editors replace the old ones, so unsaved edits are dropped on reload or year change.
        SeptemberToDecember = new MeetingSeasonEditor(schedule.SeptemberToDecember);
        JanuaryToAugust = new MeetingSeasonEditor(schedule.JanuaryToAugust);
        IsUniform = schedule.IsUniform;
        // Year is computed from the provider and raises no change itself, so it is announced here
        // after a year change.
        OnPropertyChanged(nameof(Year));
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        // Without an active year nothing is stored and no status is shown.
        if (Year <= 0)
        {
            return;
        }

        var fall = SeptemberToDecember.ToTemplate();
        // With IsUniform the January–August editor is ignored and the September–December template
        // is stored for both seasons.
        var schedule = IsUniform ? MeetingSchedule.Uniform(fall) : new MeetingSchedule(fall, JanuaryToAugust.ToTemplate());
        try
        {
            await _schedule.SetScheduleAsync(Year, schedule);
            _status.Report(StatusSeverity.Success, "Zapisano plan zebrań.");
        }
        catch (Exception ex)
        {
            _status.Report(StatusSeverity.Error, ex.Message);
        }
    }
}
