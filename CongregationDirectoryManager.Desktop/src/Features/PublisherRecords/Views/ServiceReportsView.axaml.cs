/*
 * Avalonia user control that only builds its markup-defined layout when constructed.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

public partial class ServiceReportsView : UserControl
{
    public ServiceReportsView()
    {
        InitializeComponent();
    }
}
