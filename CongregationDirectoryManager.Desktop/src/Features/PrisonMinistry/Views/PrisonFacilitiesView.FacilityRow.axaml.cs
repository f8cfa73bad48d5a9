/*
 * Replaces the item templates of three lists with templates built in code, and builds the facility
 * row as a vertical stack of name, subtitle and a panel of pills. Every binding in a row resolves
 * against the list item that is the row's data context. Each status pill comes from one helper
 * that takes a style class and two binding paths. The permit alert pill is built inline with a
 * warning icon and bound text.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Features.PrisonMinistry;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;

namespace CongregationDirectoryManager.Desktop.Features.PrisonMinistry.Views;

public partial class PrisonFacilitiesView : UserControl
{
    public PrisonFacilitiesView()
    {
        // Must run first, since it sets the FacilityList, AssignmentList and MonthList fields used
        // below.
        InitializeComponent();
        // The rows of the facility list, the publishers tab and the month table are built in code.
        FacilityList.ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildFacilityRow());
        AssignmentList.ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildAssignmentRow());
        MonthList.ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildMonthRow());
    }

    // Row template for a facility in the list.
    private static Control BuildFacilityRow()
    {
        // A StackPanel is vertical by default, so the name, subtitle and pills stack top to
        // bottom.
        var row = new StackPanel();
        row.Classes.Add("pr-list-row");
        // The tooltip is a fixed localized string, the same for every row.
        ToolTip.SetTip(row, Strings.PrisonRowTooltip);

        var name = new TextBlock();
        name.Classes.Add("out-list-name");
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        // Long names are cut at a character boundary and end in an ellipsis rather than
        // overflowing.
        name.TextTrimming = TextTrimming.CharacterEllipsis;
        row.Children.Add(name);

        var subtitle = new TextBlock();
        subtitle.Classes.Add("pr-list-sub");
        subtitle.Bind(TextBlock.TextProperty, new Binding("ListSubLine"));
        row.Children.Add(subtitle);

        var pills = new StackPanel();
        pills.Classes.Add("out-list-pills");
        // Each pill binds its text and tooltip to two properties of the item, such as
        // InterestedChip and InterestedTooltip.
        pills.Children.Add(CreateStatusPill("pr-st-interested", "InterestedTooltip", "InterestedChip"));
        pills.Children.Add(CreateStatusPill("pr-st-publisher", "PublishersTooltip", "PublishersChip"));
        pills.Children.Add(CreateStatusPill("pr-st-baptized", "BaptizedTooltip", "BaptizedChip"));

        var permitAlert = new Border();
        permitAlert.Classes.Add("status-badge");
        permitAlert.Classes.Add("out-pill");
        permitAlert.Classes.Add("s-avg");
        // Hidden unless the row's HasPermitAlerts is true; the pill still sits in the panel, so no
        // layout slot is reserved for it when hidden.
        permitAlert.Bind(Avalonia.Visual.IsVisibleProperty, new Binding("HasPermitAlerts"));
        ToolTip.SetTip(permitAlert, Strings.PrisonPermitAlertTooltip);

        // Puts the icon and text side by side with a 4-unit gap.
        var alertContent = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4d
        };

        var alertIcon = new FluentIcon();
        alertIcon.Classes.Add("icon-12");
        alertIcon.Icon = AppIcon.Warning;
        alertContent.Children.Add(alertIcon);

        var alertText = new TextBlock();
        alertText.Bind(TextBlock.TextProperty, new Binding("PermitAlertText"));
        alertContent.Children.Add(alertText);

        permitAlert.Child = alertContent;
        pills.Children.Add(permitAlert);

        row.Children.Add(pills);
        return row;
    }

    /// <summary>
    /// The two path arguments name properties on the data context rather than holding literal text,
    /// so the pill shows whatever the item exposes.
    /// </summary>
    private static Border CreateStatusPill(string statusClass, string tooltipPath, string textPath)
    {
        var pill = new Border();
        pill.Classes.Add("pr-status");
        pill.Classes.Add(statusClass);
        pill.Bind(ToolTip.TipProperty, new Binding(tooltipPath));

        var text = new TextBlock();
        text.Bind(TextBlock.TextProperty, new Binding(textPath));
        pill.Child = text;

        return pill;
    }
}
