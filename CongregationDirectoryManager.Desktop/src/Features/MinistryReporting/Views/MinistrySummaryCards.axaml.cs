/*
 * Code-behind for an Avalonia user control whose content is defined in XAML.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.MinistryReporting.Views;

public partial class MinistrySummaryCards : UserControl
{
    public MinistrySummaryCards()
    {
        // Named controls from the markup exist only after this call.
        InitializeComponent();
    }
}
