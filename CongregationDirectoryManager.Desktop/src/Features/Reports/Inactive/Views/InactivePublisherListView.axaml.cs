/*
 * An Avalonia user control whose code-behind only loads its XAML markup when it is constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using CongregationDirectoryManager.Desktop.Controls;
namespace CongregationDirectoryManager.Desktop.Features.Reports.Inactive.Views {
    public partial class InactivePublisherListView : UserControl {
        /// <summary>
        /// Loads the markup so the view's controls exist once construction finishes.
        /// </summary>
        public InactivePublisherListView() { InitializeComponent(); }
    }
}
