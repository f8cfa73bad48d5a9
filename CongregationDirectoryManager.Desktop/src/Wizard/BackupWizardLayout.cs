using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Desktop.Wizard;

/// <summary>Lays a wizard sheet out: header on top, the wizard in the middle, its step buttons below.</summary>
public static class BackupWizardLayout
{
    /// <summary>
    /// The footer's buttons bind by name to the sheet's DataContext: Cancel and Next on the options
    /// step, Close on the result step.
    /// </summary>
    public static Control BuildHostSheetContent(Control header, Control wizard)
    {
        var footer = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            HorizontalAlignment = HorizontalAlignment.Right,
            Children =
            {
                StepButton(Strings.Cancel, "CancelCommand", "IsStepOptions"),
                StepButton("Dalej", "NextCommand", "IsStepOptions", "accent"),
                StepButton(Strings.Close, "CloseCommand", "IsStepResult", "accent"),
            },
        };
        DockPanel.SetDock(header, Dock.Top);
        DockPanel.SetDock(footer, Dock.Bottom);
        header.Margin = new Avalonia.Thickness(0, 0, 0, 16);
        footer.Margin = new Avalonia.Thickness(0, 16, 0, 0);
        return new DockPanel { Children = { header, footer, wizard } };
    }

    private static Button StepButton(string text, string command, string visibleOn, string? cssClass = null)
    {
        var button = new Button
        {
            Content = text,
            [!Button.CommandProperty] = new Binding(command),
            [!Avalonia.Visual.IsVisibleProperty] = new Binding(visibleOn),
        };
        if (cssClass is not null)
        {
            button.Classes.Add(cssClass);
        }

        return button;
    }
}
