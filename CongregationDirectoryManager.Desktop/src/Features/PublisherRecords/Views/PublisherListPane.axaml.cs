/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

public partial class PublisherListPane : UserControl
{
    public PublisherListPane()
    {
        InitializeComponent();
    }
}
