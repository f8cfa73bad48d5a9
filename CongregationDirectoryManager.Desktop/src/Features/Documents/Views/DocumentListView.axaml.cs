/*
 * Avalonia user control whose layout is defined in its paired XAML.
 */
using Avalonia;
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.Documents.Views;

public partial class DocumentListView : UserControl
{
    public DocumentListView()
    {
        // Loads that XAML markup into this control.
        InitializeComponent();
    }
}
