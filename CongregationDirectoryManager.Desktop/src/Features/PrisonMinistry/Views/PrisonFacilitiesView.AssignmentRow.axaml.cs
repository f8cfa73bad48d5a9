/*
 * Builds one table row of the prison facilities view in code, with no XAML template. A Border
 * wraps a five-column Grid holding the name, badge and sub-line; the phone; a permit status pill;
 * a count; and edit/remove buttons. Every cell binds to a property of the row's DataContext item.
 * The two buttons instead take their commands from the DataContext of the nearest ancestor
 * UserControl, with the row item as the parameter, so the row must be hosted under a UserControl
 * whose DataContext exposes both commands.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;

namespace CongregationDirectoryManager.Desktop.Features.PrisonMinistry.Views;

/// <summary>
/// Grid tile of all prison facilities. Every row shows its linked publisher's
/// name AND the ● coordinator badge inline.
/// </summary>
public partial class PrisonFacilitiesView : UserControl
{
    /// <summary>
    /// Builds one assignment row entirely in code. Every cell binds against the row's DataContext
    /// item, so the returned control only shows data once that context is set.
    /// </summary>
    internal static Control BuildAssignmentRow()
    {
        var row = new Border();
        row.Classes.Add("pr-row-divider");
        // The row tooltip is a fixed localized string set once, unlike the permit pill's tooltip,
        // which is bound per item.
        ToolTip.SetTip(row, Strings.PrisonRowTooltip);

        var grid = new Grid();
        grid.Classes.Add("pr-table-row");
        // The 70px and Auto columns are sized first, and the three star columns split what remains
        // 2.2:1.2:1.5. For example, 490px remaining gives 220, 120 and 150. The Auto column takes
        // the buttons' width, so the 0 there is ignored.
        grid.ColumnDefinitions = new ColumnDefinitions
        {
            new ColumnDefinition(new GridLength(2.2, GridUnitType.Star)),
            new ColumnDefinition(new GridLength(1.2, GridUnitType.Star)),
            new ColumnDefinition(new GridLength(1.5, GridUnitType.Star)),
            new ColumnDefinition(new GridLength(70, GridUnitType.Pixel)),
            new ColumnDefinition(new GridLength(0, GridUnitType.Auto)),
        };
        row.Child = grid;

        // Name cell with the inline coordinator badge and the detail line.
        var nameCell = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(nameCell, 0);
        grid.Children.Add(nameCell);

        var nameLine = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        nameCell.Children.Add(nameLine);

        var nameText = new TextBlock();
        nameText.Classes.Add("pr-cell-name");
        nameText.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        nameLine.Children.Add(nameText);

        var coordinatorBadge = new StackPanel();
        coordinatorBadge.Classes.Add("pr-coord");
        // The badge's visibility binds straight to the item's boolean flag, so it collapses
        // whenever IsCoordinator is false.
        coordinatorBadge.Bind(Visual.IsVisibleProperty, new Binding("IsCoordinator"));
        ToolTip.SetTip(coordinatorBadge, Strings.PrisonCoordinatorBadgeTooltip);
        var badgeIcon = new FluentIcon { Icon = AppIcon.Star, IsFilled = true };
        badgeIcon.Classes.Add("icon-12");
        coordinatorBadge.Children.Add(badgeIcon);
        coordinatorBadge.Children.Add(new TextBlock { Text = Strings.PrisonCoordinatorBadge });
        nameLine.Children.Add(coordinatorBadge);

        var detailText = new TextBlock();
        detailText.Classes.Add("pr-cell-sub");
        // BindClass adds "is-external" only while IsExternal is true, leaving the base sub-line
        // class in place.
        detailText.BindClass("is-external", new Binding("IsExternal"), null);
        detailText.Bind(TextBlock.TextProperty, new Binding("SubLine"));
        nameCell.Children.Add(detailText);

        // Phone cell.
        var phoneText = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(phoneText, 1);
        phoneText.Bind(TextBlock.TextProperty, new Binding("PhoneText"));
        grid.Children.Add(phoneText);

        // Status pill.
        var statusPill = new Border();
        Grid.SetColumn(statusPill, 2);
        statusPill.Classes.Add("status-badge");
        statusPill.Classes.Add("out-pill");
        // Each status class is present only while its own flag is true, so the item's four permit
        // flags decide which pill style applies. Keeping them mutually exclusive is up to the
        // item.
        statusPill.BindClass("s-good", new Binding("IsPermitValid"), null);
        statusPill.BindClass("s-avg", new Binding("IsPermitExpiring"), null);
        statusPill.BindClass("s-below", new Binding("IsPermitExpired"), null);
        statusPill.BindClass("s-limited", new Binding("IsPermitNone"), null);
        // This tooltip is bound because the permit text varies per item.
        statusPill.Bind(ToolTip.TipProperty, new Binding("PermitTooltip"));
        grid.Children.Add(statusPill);

        var statusContent = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };
        statusPill.Child = statusContent;

        var statusIcon = new FluentIcon();
        statusIcon.Classes.Add("icon-12");
        // The icon comes from the item, so it changes along with the label and the style classes.
        statusIcon.Bind(FluentIcon.IconProperty, new Binding("PermitIcon"));
        statusContent.Children.Add(statusIcon);

        var statusText = new TextBlock();
        statusText.Bind(TextBlock.TextProperty, new Binding("PermitLabel"));
        statusContent.Children.Add(statusText);

        // Fixed-width value cell.
        var valueText = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        // The 70px fixed column keeps the count aligned across rows whatever its text length.
        Grid.SetColumn(valueText, 3);
        valueText.Bind(TextBlock.TextProperty, new Binding("StudyCountText"));
        grid.Children.Add(valueText);

        // Row actions.
        var actions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetColumn(actions, 4);
        grid.Children.Add(actions);

        var editButton = new Button();
        editButton.Classes.Add("icon-edit");
        // The row's DataContext is the item, so a plain "EditAssignmentCommand" path would look on
        // the item. ViewModelBinding reaches the view-model instead.
        editButton.Bind(Button.CommandProperty, ViewModelBinding("EditAssignmentCommand"));
        // The "." path passes the row item itself, so the command knows which assignment to act
        // on.
        editButton.Bind(Button.CommandParameterProperty, new Binding("."));
        ToolTip.SetTip(editButton, Strings.PrisonAssignmentEditTooltip);
        editButton.Content = new FluentIcon { Icon = AppIcon.Edit };
        actions.Children.Add(editButton);

        var removeButton = new Button();
        removeButton.Classes.Add("icon-remove");
        // This resolves the same way as the edit command, with the same row item as its parameter.
        removeButton.Bind(Button.CommandProperty, ViewModelBinding("RemoveAssignmentCommand"));
        removeButton.Bind(Button.CommandParameterProperty, new Binding("."));
        ToolTip.SetTip(removeButton, Strings.PrisonAssignmentRemoveTooltip);
        removeButton.Content = new FluentIcon { Icon = AppIcon.Delete };
        actions.Children.Add(removeButton);

        // The Border is the root, so the caller sets DataContext on it and every child binding
        // inherits that item.
        return row;
    }

    /// <summary>
    /// FindAncestor with AncestorType UserControl stops at the first UserControl above the row. If
    /// the row sits inside some other UserControl nested closer, the commands are looked up on that
    /// control's DataContext.
    /// </summary>
    private static Binding ViewModelBinding(string commandName) =>
        new Binding("DataContext." + commandName)
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(UserControl),
            },
        };
}
