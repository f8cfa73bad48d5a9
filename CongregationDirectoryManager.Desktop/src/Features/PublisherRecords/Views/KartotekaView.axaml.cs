/*
 * Avalonia user control whose constructor loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

public partial class KartotekaView : UserControl
{
    public KartotekaView()
    {
        InitializeComponent();
    }
}
