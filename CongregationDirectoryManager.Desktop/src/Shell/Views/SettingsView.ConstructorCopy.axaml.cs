/*
 * Code-behind for the settings user control; its constructor only loads the XAML markup.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Shell.Views
{
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
