/*
 * Avalonia code-behind for a user control whose constructor only loads its paired markup.
 */
using Avalonia.Controls;
using CongregationDirectoryManager.Core.Features.Reports.CongregationAnalysis.Application;

namespace CongregationDirectoryManager.Desktop.Features.Reports.CongregationAnalysis.Views;

public partial class CongregationAnalysisView : UserControl
{
    public CongregationAnalysisView()
    {
        // Named child controls stay unset until this call builds them.
        InitializeComponent();
    }
}
