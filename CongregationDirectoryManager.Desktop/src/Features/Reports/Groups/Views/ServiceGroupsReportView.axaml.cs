/*
 * Avalonia user control whose layout is defined in its paired markup file.
 */
using Avalonia;
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.Reports.Groups.Views;

public partial class ServiceGroupsReportView : UserControl
{
    public ServiceGroupsReportView()
    {
        // Loads the markup-declared controls; named elements are unavailable before this runs.
        InitializeComponent();
    }
}
