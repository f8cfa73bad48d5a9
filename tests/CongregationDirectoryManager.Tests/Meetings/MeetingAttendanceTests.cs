/*
 * Tests meeting attendance through its view models and services, each test over its own
 * TempDatabase. Covered: entering a month and reloading it, schedule settings deciding which
 * meeting dates are scaffolded, stepping through history years, and the S88 export wizard. Month
 * numbers are ordinals within the service year: 0 is September of the previous calendar year and 4
 * is January.
 */
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Infrastructure.Persistence;
using System.Reflection;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using JwPdfManagement.Documents.S21;
using JwPdfManagement.Documents.S88;
using Xunit;

namespace CongregationDirectoryManager.Tests.Meetings;

public sealed class MeetingAttendanceTests
{
    /// <summary>
    /// The attendance service is given this same schedule service, so both read the one stored
    /// schedule; the schedule is also returned so tests can save or query it.
    /// </summary>
    private static (EfMeetingAttendanceService Service, EfMeetingScheduleService Schedule) Services(TempDatabase db)
    {
        var schedule = new EfMeetingScheduleService(db.Factory);
        return (new EfMeetingAttendanceService(db.Factory, schedule), schedule);
    }

    /// <summary>
    /// Each setter starts a save and exposes it as LastSaveTask. Awaiting after every assignment
    /// keeps the two saves from overlapping and ensures both are stored before a test reloads.
    /// </summary>
    private static async Task Enter(EditableMeetingViewModel row, int onSite, int online)
    {
        row.CurrentNumberOfOnSite = onSite;
        await row.LastSaveTask!;
        row.CurrentNumberOfOnline = online;
        await row.LastSaveTask!;
    }

    [Fact]
    public async Task Month_entered_in_the_view_is_saved_shown_again_and_summarised()
    {
        using var db = new TempDatabase(2025);
        var (service, _) = Services(db);
        var vm = new MeetingAttendanceViewModel(service, db.ActiveYear, db.Status);
        // Months[0] is September 2024, the first month of service year 2025.
        vm.SelectedMonth = vm.Months[0]; // September 2024: four Wednesdays, four Sundays

        Assert.Equal(4, vm.MidweekMeetings.Count);
        await Enter(vm.MidweekMeetings[0], 40, 12);
        await Enter(vm.MidweekMeetings[1], 50, 1);
        await Enter(vm.WeekendMeetings[0], 70, 5);
        // A negative count is rejected by the setter itself, so nothing is saved for the third
        // Wednesday.
        Assert.Throws<ArgumentOutOfRangeException>(() => vm.MidweekMeetings[2].CurrentNumberOfOnSite = -3);

        // A new view model over the same service can only show what was stored, which proves the
        // edits above were persisted.
        var again = new MeetingAttendanceViewModel(service, db.ActiveYear, db.Status);
        again.SelectedMonth = again.Months[0];
        // 40 on site plus 12 online gives 52; the third Wednesday has no entry and shows null, not
        // zero.
        Assert.Equal(52, again.MidweekMeetings[0].TotalAttendance);
        Assert.Null(again.MidweekMeetings[2].TotalAttendance);
        // Two recorded midweek meetings: total 52 + 51 = 103, on site 40 + 50 = 90, online 12 + 1
        // = 13, and average 103 / 2 = 51.5, rounded to 52.
        Assert.Equal(new MeetingTypeSummary(2, 103, 90, 13, 52, true), again.MidweekSummary);
        // The single weekend meeting has 70 + 5 = 75.
        Assert.Equal(75, again.WeekendSummary.Average);

        // October entered as monthly totals: 4 meetings, 250 present → 62.5 rounds to 63.
        again.SelectedMonth = again.Months[1];
        // The manual totals are saved without an awaitable task, so the test polls the summary
        // until the total appears.
        again.ManualWeekend!.CountText = "4";
        again.ManualWeekend.TotalText = "250";
        await TempDatabase.WaitFor(() => again.WeekendSummary.TotalAttendance == 250);
        Assert.Equal(63, again.WeekendSummary.Average);
        // Ordinal 1 is October, which is now stored as monthly totals rather than individual
        // meetings.
        Assert.True(service.IsMonthManual(2025, 1));
        // The year summary adds the months together: midweek has only September's 2 meetings, and
        // weekend has September's 1 plus October's 4, giving 5.
        Assert.Equal(2, again.YearSummary!.MidweekTotals.NumberOfMeetings);
        Assert.Equal(5, again.YearSummary.WeekendTotals.NumberOfMeetings);
        // The whole flow sent nothing to the status reporter.
        Assert.Empty(db.Reports);
    }

    [Fact]
    public async Task Schedule_saved_in_the_settings_decides_the_scaffolded_dates_and_carries_forward()
    {
        using var db = new TempDatabase(2025);
        var (service, schedule) = Services(db);
        var settings = new MeetingScheduleSettingsViewModel(schedule, db.ActiveYear, db.Status);
        settings.SeptemberToDecember.MidweekDay = MeetingDayOption.For(DayOfWeek.Thursday);
        settings.SeptemberToDecember.WeekendDay = MeetingDayOption.For(DayOfWeek.Saturday);
        settings.JanuaryToAugust.MidweekDay = MeetingDayOption.For(DayOfWeek.Tuesday);
        // Turning uniform off keeps the September–December and January–August templates separate
        // when they are saved.
        settings.IsUniform = false;
        await settings.SaveCommand.ExecuteAsync(null);

        var september = service.GetMonthMeetings(2025, 0);
        // September 2024 began on a Sunday, so its Thursdays are the 5th, 12th, 19th and 26th.
        Assert.Equal([5, 12, 19, 26], september.Where(m => m.MeetingType == MeetingType.Midweek).Select(m => m.MeetingDate.Day));
        Assert.All(september.Where(m => m.MeetingType == MeetingType.Weekend), m => Assert.Equal(DayOfWeek.Saturday, m.MeetingDate.DayOfWeek));
        // Ordinal 4 is January 2025, which uses the January–August template and therefore Tuesday.
        Assert.All(service.GetMonthMeetings(2025, 4).Where(m => m.MeetingType == MeetingType.Midweek),
            m => Assert.Equal(DayOfWeek.Tuesday, m.MeetingDate.DayOfWeek));

        // A later year with no schedule of its own takes the earlier year's January–August plan.
        new Core.Features.PublisherRecords.Infrastructure.Persistence.EfServiceYearService(db.Factory).CreateYear(2026);
        // The plan carried into 2026 becomes its September–December half, so midweek is Tuesday
        // there instead of 2025's Thursday.
        Assert.Equal(DayOfWeek.Tuesday, schedule.GetSchedule(2026).SeptemberToDecember.MidweekDay);
    }

    [Fact]
    public async Task History_steps_back_to_the_closest_earlier_year_with_attendance()
    {
        // The active year is the highest year created, 2025; 2024 is left without any attendance.
        using var db = new TempDatabase(2023, 2024, 2025);
        var (service, _) = Services(db);
        // December of 2023 (ordinal 3) gets 4 weekend meetings totalling 300, an average of 75.
        await service.UpsertMonthlyOverrideAsync(new MonthlyOverrideEditData(2023, MeetingType.Weekend, 3, 4, 300));
        await service.UpsertMeetingAsync(new MeetingEditData(2025, new DateTime(2024, 9, 4), MeetingType.Midweek, 30, 0, false));

        var vm = new MeetingAttendanceViewModel(service, db.ActiveYear, db.Status);
        // History starts at the active year, and no later year exists, so Next is disabled.
        Assert.Equal(2025, vm.HistoryYear);
        Assert.Equal(30, vm.YearSummary!.MidweekTotals.Average);
        Assert.False(vm.NextHistoryYearCommand.CanExecute(null));

        // Previous skips 2024, which has no attendance, and lands on 2023.
        vm.PreviousHistoryYearCommand.Execute(null);
        Assert.Equal(2023, vm.HistoryYear);
        Assert.Equal(75, vm.YearSummary!.Months[3].Weekend.Average);
        // No year before 2023 has attendance, so Previous is disabled as well.
        Assert.False(vm.PreviousHistoryYearCommand.CanExecute(null));
    }

    [Fact]
    public async Task S88_export_wizard_writes_the_year_and_the_previous_one_and_reads_back()
    {
        using var db = new TempDatabase(2024, 2025);
        var (service, _) = Services(db);
        // Two midweek meetings in September 2024: 40 + 10 and 45, giving a total of 95 and an
        // average of 47.5, rounded to 48.
        await service.UpsertMeetingAsync(new MeetingEditData(2025, new DateTime(2024, 9, 4), MeetingType.Midweek, 40, 10, false));
        await service.UpsertMeetingAsync(new MeetingEditData(2025, new DateTime(2024, 9, 11), MeetingType.Midweek, 45, 0, false));
        // Ordinal 11 of 2024 is August 2024: 320 over 4 meetings gives an average of 80.
        await service.UpsertMonthlyOverrideAsync(new MonthlyOverrideEditData(2024, MeetingType.Weekend, 11, 4, 320));
        var path = Path.Combine(Path.GetTempPath(), $"s88-{Guid.NewGuid():N}.pdf");

        try
        {
            var wizard = new S88ExportWizardViewModel(new MeetingAttendanceS88ExportService(service), db.ActiveYear,
                DispatchProxy.Create<IDialogService, Publishers.PublisherHost.Proxy>());
            // Reset runs before the destination is set, so the path assigned next is the one used.
            wizard.Reset();
            wizard.Destination = path;
            // One Next from the first step writes the file and moves the wizard to its result
            // step.
            await wizard.NextCommand.ExecuteAsync(null);

            Assert.True(wizard.IsStepResult);
            Assert.Equal((2025, 2024), (wizard.Result!.CurrentYear, wizard.Result.PreviousYear));
            using var form = S88Document.Open(path);
            // In the written form, index 2 holds the exported year and index 1 the previous year.
            Assert.Equal("2025", form.Midweek[2].ServiceYear);
            Assert.Equal(2, form.Midweek[2][ServiceMonth.September].NumberOfMeetings);
            Assert.Equal(95, form.Midweek[2][ServiceMonth.September].TotalAttendance);
            Assert.Equal(48, form.Midweek[2][ServiceMonth.September].AverageEachWeek);
            // October had no meetings, so its field is left empty rather than set to zero.
            Assert.Null(form.Midweek[2][ServiceMonth.October].NumberOfMeetings);
            Assert.Equal("2024", form.Weekend[1].ServiceYear);
            Assert.Equal(80, form.Weekend[1][ServiceMonth.August].AverageEachWeek);
            // 2025 has no weekend data, so its yearly average is empty.
            Assert.Null(form.Weekend[2].AverageTotal);
        }
        finally
        {
            // The exported file is deleted even when an assertion fails.
            File.Delete(path);
        }
    }
}
