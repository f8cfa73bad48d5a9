using Avalonia.Controls;
using Avalonia.Input;
using CongregationDirectoryManager.Desktop.Features.PrisonMinistry.Views;

namespace CongregationDirectoryManager.Desktop.Features.PrisonMinistry.Views;

/// <summary>
/// Facility editor: fixed person cards rendered via the <c>PersonSection</c> template in XAML.
/// Focus the name field when loaded.
/// </summary>
public partial class FacilityFormView : UserControl
{
    public FacilityFormView()
    {
        InitializeComponent();
    }

    protected override void OnLoaded(Avalonia.Interactivity.RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // Runs after base.OnLoaded so the control is attached and the required name field can take
        // keyboard focus as soon as the form opens.
        NameBox.Focus();
    }
}
