/*
 * Builds a styled panel with two text blocks, one showing FileName and one showing Reason, both
 * read from whatever object becomes the panel's data context.
 */
using Avalonia.Controls;
using Avalonia.Data;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

public partial class ImportWizardView : UserControl
{
    private static Control BuildFailItem()
    {
        StackPanel item = new StackPanel();
        item.Classes.Add("wizard-fail-item");

        TextBlock file = new TextBlock();
        item.Children.Add(file);
        file.Classes.Add("wizard-fail-file");
        // These bindings name no source, so both resolve against the DataContext the panel passes
        // down.
        file.Bind(TextBlock.TextProperty, new Binding("FileName"));

        TextBlock reason = new TextBlock();
        item.Children.Add(reason);
        reason.Classes.Add("wizard-fail-reason");
        reason.Bind(TextBlock.TextProperty, new Binding("Reason"));

        return item;
    }
}
