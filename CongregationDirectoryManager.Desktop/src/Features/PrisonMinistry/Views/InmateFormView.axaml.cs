/*
 * Builds the form's XAML-defined controls and moves keyboard focus to the last-name box once
 * loaded.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace CongregationDirectoryManager.Desktop.Features.PrisonMinistry.Views;

public partial class InmateFormView : UserControl
{
    public InmateFormView()
    {
        InitializeComponent();
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // Focus is set here, not in the constructor, because the box must be attached to take
        // focus.
        LastNameBox.Focus();
    }
}
