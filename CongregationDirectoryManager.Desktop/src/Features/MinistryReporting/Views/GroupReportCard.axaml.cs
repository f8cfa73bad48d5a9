/*
 * Avalonia user control whose constructor only loads the layout declared in its markup.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Features.MinistryReporting.Views;

public partial class GroupReportCard : UserControl
{
    public GroupReportCard()
    {
        InitializeComponent();
    }
}
