/*
 * Builds, in code, the row and menu-item controls for the transferred publishers view, with each
 * piece bound by path to whatever data context it receives. Info rows put a label and a value side
 * by side in a two-column grid. List rows stack a name, a subtitle and a strip of status pills,
 * and each pill's visibility follows a property of the item. Menu items are buttons that run a
 * command taken from the enclosing view's data context and pass their own item as the parameter.
 * Two shared helpers create the bound text blocks and the pills.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

/// <summary>
/// Code-behind for TransferredPublishersView.
/// </summary>
public partial class TransferredPublishersView : UserControl
{
    /// <summary>
    /// The template ignores its arguments, so every bound path in the row resolves against the item
    /// the template host assigns as data context.
    /// </summary>
    private static IDataTemplate CreateInfoRowTemplate() =>
        new FuncDataTemplate<TransferredInfoRow>((_, _) => BuildInfoRow());

    private static Control BuildInfoRow()
    {
        // The label column is fixed at 130 wide, and the star column gives the value all remaining
        // width.
        var row = new Grid { ColumnDefinitions = new ColumnDefinitions("130,*") };
        row.Classes.Add("pr-info-row");

        row.Children.Add(CreateBoundText("pr-info-label", "Label"));

        var value = CreateBoundText("pr-info-value", "Value");
        Grid.SetColumn(value, 1);
        row.Children.Add(value);

        return row;
    }

    private static Control BuildListRow()
    {
        var row = new StackPanel();
        row.Classes.Add("tr-list-row");

        row.Children.Add(CreateBoundText("out-list-name", "DisplayName"));
        row.Children.Add(CreateBoundText("tr-list-sub", "Subtitle"));

        var pills = new StackPanel();
        pills.Classes.Add("out-list-pills");

        var toSendIcon = new FluentIcon { Icon = AppIcon.Send };
        toSendIcon.Classes.Add("icon-12");
        pills.Children.Add(CreatePill("s-avg", "IsToSend",
            toSendIcon, new TextBlock { Text = Strings.TransferredPillToSend }));

        var sentIcon = new FluentIcon { Icon = AppIcon.CheckmarkCircle };
        sentIcon.Classes.Add("icon-12");
        var sentText = new TextBlock();
        // Unlike the to-send pill's fixed string, this text comes from the item, so it can differ
        // per row.
        sentText.Bind(TextBlock.TextProperty, new Binding("SentText"));
        pills.Children.Add(CreatePill("s-good", "IsSent", sentIcon, sentText));

        // The inactive pill passes only text, since the params array of CreatePill takes any
        // number of children.
        pills.Children.Add(CreatePill("s-limited", "WasInactive",
            new TextBlock { Text = Strings.TransferredPillInactive }));

        row.Children.Add(pills);
        return row;
    }

    private static Control BuildMenuItem()
    {
        var button = new Button();
        button.Classes.Add("tr-menu-item");
        button.Bind(ContentControl.ContentProperty, new Binding("Label"));
        // Looking up the nearest UserControl ancestor takes the command from the view's data
        // context rather than from the menu item's own.
        button.Bind(Button.CommandProperty, new Binding("DataContext.ExportS21Command")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(UserControl)
            }
        });
        // An empty-path binding passes the button's current data context, the menu item itself, as
        // the command parameter.
        button.Bind(Button.CommandParameterProperty, new Binding());
        return button;
    }

    private static TextBlock CreateBoundText(string className, string path)
    {
        var text = new TextBlock();
        text.Classes.Add(className);
        text.Bind(TextBlock.TextProperty, new Binding(path));
        return text;
    }

    private static Border CreatePill(string statusClass, string visibilityPath, params Control[] content)
    {
        var pill = new Border();
        pill.Classes.Add("status-badge");
        pill.Classes.Add("out-pill");
        pill.Classes.Add(statusClass);
        // The pill shows or hides as the bound property changes.
        pill.Bind(Visual.IsVisibleProperty, new Binding(visibilityPath));

        var inner = new StackPanel();
        inner.Classes.Add("tr-pill");
        // Children are added in argument order, so an icon passed first appears before its text.
        foreach (var child in content)
        {
            inner.Children.Add(child);
        }

        pill.Child = inner;
        return pill;
    }
}
