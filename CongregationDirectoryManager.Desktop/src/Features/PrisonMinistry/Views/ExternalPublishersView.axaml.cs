/*
 * Avalonia user control whose content is defined in paired XAML markup.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.PrisonMinistry.Views;

public partial class ExternalPublishersView : UserControl
{
    /// <summary>
    /// InitializeComponent builds the controls declared in that markup.
    /// </summary>
    public ExternalPublishersView() { InitializeComponent(); }
}
