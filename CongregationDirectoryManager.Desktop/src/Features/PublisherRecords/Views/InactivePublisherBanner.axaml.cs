/*
 * Avalonia user control whose constructor only loads its markup-defined layout; it adds no
 * behavior of its own.
 */
using Avalonia.Controls;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

public partial class InactivePublisherBanner : UserControl
{
    public InactivePublisherBanner()
    {
        // Loads the AXAML markup; named child controls stay unset until this call runs.
        InitializeComponent();
    }
}
