using Avalonia.Controls;
using Avalonia.Data;

namespace CongregationDirectoryManager.Desktop.Wizard;

/// <summary>
/// Beside a wizard's title while its work runs (the DataContext's IsStepProgress): a busy ring and the
/// reminder not to close the program.
/// </summary>
public sealed class AttentionIndicator : StackPanel
{
    public AttentionIndicator()
    {
        Orientation = Avalonia.Layout.Orientation.Horizontal;
        Spacing = 8;
        this[!IsVisibleProperty] = new Binding("IsStepProgress");
        Children.Add(new ProgressBar { IsIndeterminate = true, Width = 48 });
        Children.Add(new TextBlock { Text = Core.Localization.Strings.DoNotCloseApp, Classes = { "dialog-field-hint" } });
    }
}
