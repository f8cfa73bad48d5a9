/*
 * Avalonia user control whose constructor only loads the layout declared in its paired markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

public partial class PersonalDataPanel : UserControl
{
    public PersonalDataPanel()
    {
        InitializeComponent();
    }
}
