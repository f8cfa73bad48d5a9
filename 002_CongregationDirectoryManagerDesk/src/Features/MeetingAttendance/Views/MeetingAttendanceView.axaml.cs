using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.MeetingAttendance.Views;

public partial class MeetingAttendanceView : UserControl
{
    /// <summary>
    /// View code-behind only; data and actions come from the bound DataContext.
    /// </summary>
    public MeetingAttendanceView()
    {
        // Must run first so controls declared in the markup exist.
        InitializeComponent();
    }
}
