using Avalonia.Controls;
using Avalonia.Interactivity;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class ContactImportWizardView : UserControl
{
    /// <summary>The view's layout is built in code (see BuildLayout).</summary>
    private void InitializeComponent() => BuildLayout(this);

    private void OnCancelClick(object? sender, RoutedEventArgs e) =>
        (DataContext as ContactImportWizardViewModel)?.CancelCommand.Execute(null);

    /// <summary>Shows or hides the write-failure list and turns its chevron to match.</summary>
    private void OnResultFailsToggleClick(object? sender, RoutedEventArgs e)
    {
        if (this.FindControl<Border>("ResultFailsContent") is not { } content)
            return;
        content.IsVisible = !content.IsVisible;
        if (this.FindControl<FluentIcon>("ResultFailsChevron") is { } chevron)
            chevron.Icon = content.IsVisible ? AppIcon.ChevronDown : AppIcon.ChevronRight;
    }
}
