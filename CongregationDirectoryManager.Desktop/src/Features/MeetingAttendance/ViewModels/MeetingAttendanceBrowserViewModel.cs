/*
 * Wraps the shared attendance view model for the desktop view. It steps the selected month back
 * and forth through the inner Months list, and turns the inner YearSummary into midweek and
 * weekend table rows and totals. Every exposed value is computed on each read. Listening to the
 * inner PropertyChanged is what re-raises the matching change notices and refreshes the commands'
 * CanExecute.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Application;
using CongregationDirectoryManager.Core.Features.MeetingAttendance.Domain;

namespace CongregationDirectoryManager.Desktop.Features.MeetingAttendance.ViewModels;

/// <summary>
/// Desktop-side wrapper around the shared <see cref="MeetingAttendanceViewModel"/>: the month
/// stepper and the yearly table rows the view lists.
/// </summary>
public sealed partial class MeetingAttendanceBrowserViewModel : ObservableObject
{
    public MeetingAttendanceBrowserViewModel(MeetingAttendanceViewModel inner)
    {
        ArgumentNullException.ThrowIfNull(inner);
        Inner = inner;
        Inner.PropertyChanged += OnInnerPropertyChanged;
    }

    public MeetingAttendanceViewModel Inner { get; }

    public string SelectedMonthDisplay => Inner.SelectedMonth?.Label ?? "—";

    public IReadOnlyList<MeetingYearRow> MidweekYearRows => YearRows(MeetingType.Midweek);

    public IReadOnlyList<MeetingYearRow> WeekendYearRows => YearRows(MeetingType.Weekend);

    public MeetingYearStats MidweekYearTotals => MeetingYearStats.From(Inner.YearSummary?.MidweekTotals ?? MeetingTypeSummary.Blank);

    public MeetingYearStats WeekendYearTotals => MeetingYearStats.From(Inner.YearSummary?.WeekendTotals ?? MeetingTypeSummary.Blank);

    /// <summary>
    /// The month's Ordinal serves as its index into Months, and no selection gives -1, which
    /// disables both commands. With 12 months, Ordinal 0 disables PreviousMonth and Ordinal 11
    /// disables NextMonth.
    /// </summary>
    private int SelectedIndex => Inner.SelectedMonth is { } m ? m.Ordinal : -1;

    private bool CanGoPreviousMonth() => SelectedIndex > 0;

    private bool CanGoNextMonth() => SelectedIndex >= 0 && SelectedIndex < Inner.Months.Count - 1;

    [RelayCommand(CanExecute = nameof(CanGoPreviousMonth))]
    private void PreviousMonth() => Inner.SelectedMonth = Inner.Months[SelectedIndex - 1];

    [RelayCommand(CanExecute = nameof(CanGoNextMonth))]
    private void NextMonth() => Inner.SelectedMonth = Inner.Months[SelectedIndex + 1];

    /// <summary>
    /// No YearSummary yields an empty list. Each row pairs the month's ServiceMonthOrdinal with its
    /// figures for the one meeting type.
    /// </summary>
    private IReadOnlyList<MeetingYearRow> YearRows(MeetingType type) =>
        Inner.YearSummary?.Months
            .Select(m => new MeetingYearRow(m.ServiceMonthOrdinal, MeetingYearStats.From(m.For(type))))
            .ToList() ?? [];

    private void OnInnerPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Month changes touch only the label and the two commands' CanExecute. A new YearSummary
        // touches only the table rows and totals. Other property names are ignored.
        switch (e.PropertyName)
        {
            case nameof(MeetingAttendanceViewModel.SelectedMonth):
            case nameof(MeetingAttendanceViewModel.Months):
                OnPropertyChanged(nameof(SelectedMonthDisplay));
                PreviousMonthCommand.NotifyCanExecuteChanged();
                NextMonthCommand.NotifyCanExecuteChanged();
                break;
            case nameof(MeetingAttendanceViewModel.YearSummary):
                OnPropertyChanged(nameof(MidweekYearRows));
                OnPropertyChanged(nameof(WeekendYearRows));
                OnPropertyChanged(nameof(MidweekYearTotals));
                OnPropertyChanged(nameof(WeekendYearTotals));
                break;
        }
    }
}
