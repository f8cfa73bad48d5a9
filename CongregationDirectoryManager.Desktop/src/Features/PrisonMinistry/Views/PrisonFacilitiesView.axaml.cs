/*
 * Code-behind for a user control whose whole layout and behavior come from its markup, loaded in
 * the constructor.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using CongregationDirectoryManager.Desktop.Features.PrisonMinistry.ViewModels;

namespace CongregationDirectoryManager.Desktop.Features.PrisonMinistry.Views
{
    public partial class PrisonFacilitiesView : UserControl
    {
        public PrisonFacilitiesView()
        {
            // Loads the markup; named child controls exist only after this call.
            InitializeComponent();
        }
    }
}
