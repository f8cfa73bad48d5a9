/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

public partial class PublisherListFilterBar : UserControl
{
    public PublisherListFilterBar()
    {
        // Builds the visual tree from the paired markup; without it nothing renders.
        InitializeComponent();
    }
}
