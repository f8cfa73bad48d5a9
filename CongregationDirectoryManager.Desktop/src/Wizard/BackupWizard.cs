using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Desktop.Wizard;

/// <summary>
/// The body of a three-step file wizard (backup, restore, S-88 export): options (the destination file
/// and its picker), progress, result; the view model's IsStepOptions/IsStepProgress/IsStepResult
/// choose the step shown. Everything binds by name to the DataContext, so any wizard view model with
/// these members fits; a member it lacks stays empty.
/// </summary>
public sealed class BackupWizard : UserControl
{
    public BackupWizard()
    {
        var browse = new Button { Content = "Wybierz…", [!Button.CommandProperty] = new Binding("BrowseCommand") };
        DockPanel.SetDock(browse, Dock.Right);
        var options = new StackPanel
        {
            Spacing = 6,
            [!IsVisibleProperty] = new Binding("IsStepOptions"),
            Children =
            {
                new TextBlock { Text = Strings.DestinationFileLabel, Classes = { "dialog-field-label" } },
                new DockPanel
                {
                    Children =
                    {
                        browse,
                        new TextBox { Margin = new Avalonia.Thickness(0, 0, 8, 0), [!TextBox.TextProperty] = new Binding("Destination", BindingMode.TwoWay) },
                    },
                },
            },
        };
        var progress = new ProgressBar { IsIndeterminate = true, [!IsVisibleProperty] = new Binding("IsStepProgress") };
        var result = new TextBlock
        {
            Classes = { "dialog-body" },
            [!IsVisibleProperty] = new Binding("IsStepResult"),
            [!TextBlock.TextProperty] = new Binding("ResultText"),
        };

        Content = new StackPanel
        {
            Spacing = 12,
            VerticalAlignment = VerticalAlignment.Top,
            Children =
            {
                new TextBlock { Classes = { "wizard-step-label" }, [!TextBlock.TextProperty] = new Binding("StepTitle") },
                options,
                progress,
                result,
            },
        };
    }
}
