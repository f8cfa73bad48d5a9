using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace CongregationDirectoryManager.Desktop.Features.MeetingAttendance.Views;

public partial class MeetingAttendanceView : UserControl
{
    /// <summary>A refused count's error as the user reads it: the exception's message, without its type and stack.</summary>
    public static Func<object, object> ErrorMessage { get; } = error => error is Exception e ? e.Message : error;

    /// <summary>
    /// View code-behind only; data and actions come from the bound DataContext.
    /// </summary>
    public MeetingAttendanceView()
    {
        // Must run first so controls declared in the markup exist.
        InitializeComponent();
        MidweekGrid.ContentTemplate = WeekendGrid.ContentTemplate = CreateMeetingGridTemplate();
        ManualMidweekCard.ContentTemplate = ManualWeekendCard.ContentTemplate = CreateSecondaryTemplate();
        MidweekYearRows.ItemTemplate = WeekendYearRows.ItemTemplate =
            new FuncDataTemplate(_ => true, (_, _) => BuildYearMonthRow());
    }
}
