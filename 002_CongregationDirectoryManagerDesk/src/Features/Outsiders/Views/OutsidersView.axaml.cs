using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using CongregationDirectoryManager.Desktop.Features.Outsiders.ViewModels;

namespace CongregationDirectoryManager.Desktop.Features.Outsiders.Views;

public partial class OutsidersView : UserControl
{
    /// <summary>
    /// Code-behind for the outsiders screen; the layout comes from the paired AXAML file.
    /// </summary>
    public OutsidersView()
    {
        // Must run first so named controls from the AXAML exist before use.
        InitializeComponent();
    }
}
