/*
 * Builds the group form and puts keyboard focus in the name box once the view has loaded.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace CongregationDirectoryManager.Desktop.Features.PrisonMinistry.Views;

public partial class GroupFormView : UserControl
{
  public GroupFormView()
  {
    InitializeComponent();
  }

  protected override void OnLoaded(RoutedEventArgs e)
  {
    base.OnLoaded(e);
    NameBox.Focus();
  }
}
