/*
 * Avalonia user control whose code-behind only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class SettingsView : UserControl
{
    public SettingsView()
    {
        // Builds the child controls from the paired AXAML markup.
        InitializeComponent();
    }
}
