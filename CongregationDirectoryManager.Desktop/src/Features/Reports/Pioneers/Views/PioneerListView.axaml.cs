namespace CongregationDirectoryManager.Desktop.Features.Reports.Pioneers.Views;

using Avalonia.Controls;

/// <summary>List view for regular and auxiliary pioneers.</summary>
public partial class PioneerListView : UserControl
{
    public PioneerListView()
    {
        // Loads the markup; bindings, including row delete buttons, expect a
        // PioneerListBrowserViewModel DataContext.
        this.InitializeComponent();
    }
}
