/*
 * Avalonia code-behind that loads the control's XAML and calls Reload on its view model each time
 * the control joins the visual tree.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views
{
    public partial class TransferredPublishersView : Avalonia.Controls.UserControl
    {
        public TransferredPublishersView()
        {
            InitializeComponent();
        }

        /// <summary>The page shows the transfers as stored now, each time it is opened.</summary>
        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            // When DataContext is null or is not that view model, the cast gives null and no
            // reload happens.
            base.OnAttachedToVisualTree(e);
            (DataContext as Core.Features.PublisherRecords.Application.TransferredPublishersViewModel)?.Reload();
        }
    }
}
