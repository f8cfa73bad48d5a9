/*
 * Builds the form and sets its first keyboard focus once the view has loaded.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace CongregationDirectoryManager.Desktop.Features.PrisonMinistry.Views;

public partial class AssignmentFormView : UserControl
{
  public AssignmentFormView()
  {
    InitializeComponent();
  }

  protected override void OnLoaded(RoutedEventArgs e)
  {
    base.OnLoaded(e);
    // Focus returns false when refused, and then the permit picker takes focus instead.
    if (!PublisherCombo.Focus())
      PermitPicker.Focus();
  }
}
