/*
 * Avalonia user control whose code-behind only loads its markup layout.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.MinistryReporting.Views;

public partial class MinistryReportView : UserControl
{
    public MinistryReportView()
    {
        // Builds the controls declared in the paired markup file.
        InitializeComponent();
    }
}
