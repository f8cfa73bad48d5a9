/*
 * Avalonia user control whose code-behind only builds its markup-defined layout.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.Reports.PioneerAnalysis.Views;

public partial class PioneerAnalysisView : UserControl
{
    /// <summary>
    /// InitializeComponent must run here, before any markup-defined child controls exist.
    /// </summary>
    public PioneerAnalysisView() => InitializeComponent();
}
