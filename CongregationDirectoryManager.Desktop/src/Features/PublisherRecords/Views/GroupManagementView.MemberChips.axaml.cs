/*
 * Builds, in code, the controls that show members in the group management view: chips with a grip
 * icon, a name and a plus button, and plain name cells. None of the builders sets data. Every
 * binding is a bare path, so it resolves against whatever DataContext the control inherits where
 * it is placed. The addable chip adds a coloured dot column and wires its button to
 * OnAddToGroupClick, while the assignable chip wires OnAssignToGroupClick.
 */
using System;
using Avalonia;
using Avalonia.Interactivity;
using CongregationDirectoryManager.Core.Localization;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Converters;

namespace CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;

public partial class GroupManagementView : UserControl
{
    private Border BuildAddableMemberChip()
    {
        // Grip, dot and button size to their content, and the name takes the remaining width.
        // Editing this string shifts the column indexes set below.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto")
        };

        var grip = new FluentIcon { Icon = AppIcon.ArrowMove };
        grip.Classes.Add("gm-grip");
        grip.Classes.Add("icon-12");
        Grid.SetColumn(grip, 0);
        grid.Children.Add(grip);

        var dot = new Ellipse { Margin = new Thickness(0, 0, 6, 0) };
        dot.Classes.Add("gm-dot");
        Grid.SetColumn(dot, 1);
        // The dot is hidden when HasDot is false, and its Fill is converted from Dot by
        // MemberDotToBrushConverter.
        dot.Bind(Visual.IsVisibleProperty, new Binding("HasDot"));
        dot.Bind(Shape.FillProperty, new Binding("Dot") { Converter = MemberDotToBrushConverter.Instance });
        dot.Bind(ToolTip.TipProperty, new Binding("AppointmentDisplay"));
        grid.Children.Add(dot);

        var name = new TextBlock();
        name.Classes.Add("gm-chip-name");
        Grid.SetColumn(name, 2);
        name.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        // Reusing DisplayName as the tooltip lets the full name be read on hover.
        name.Bind(ToolTip.TipProperty, new Binding("DisplayName"));
        grid.Children.Add(name);

        var addButton = new Avalonia.Controls.Button
        {
            Content = new FluentIcon { Icon = AppIcon.AddOutline }
        };
        addButton.Classes.Add("gm-chip-add");
        Grid.SetColumn(addButton, 3);
        // The tooltip is a fixed localized string, set directly rather than bound.
        ToolTip.SetTip(addButton, Strings.AddToShownGroupTooltip);
        // Each built chip subscribes its own button, so every chip instance adds one handler
        // subscription.
        addButton.Click += OnAddToGroupClick;
        grid.Children.Add(addButton);

        var chip = new Border { Child = grid };
        chip.Classes.Add("gm-chip");
        return chip;
    }

    private Border BuildAssignableMemberChip()
    {
        // This is the addable chip's layout without the dot column, so the name sits in column 1
        // and the button in column 2.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto")
        };

        var grip = new FluentIcon { Icon = AppIcon.ArrowMove };
        grip.Classes.Add("gm-grip");
        grip.Classes.Add("icon-12");
        Grid.SetColumn(grip, 0);
        grid.Children.Add(grip);

        var name = new TextBlock();
        name.Classes.Add("gm-chip-name");
        Grid.SetColumn(name, 1);
        name.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        name.Bind(ToolTip.TipProperty, new Binding("DisplayName"));
        grid.Children.Add(name);

        var assignButton = new Avalonia.Controls.Button
        {
            Content = new FluentIcon { Icon = AppIcon.AddOutline }
        };
        assignButton.Classes.Add("gm-chip-add");
        Grid.SetColumn(assignButton, 2);
        // The tooltip text differs from the addable chip, and the click handler differs too.
        ToolTip.SetTip(assignButton, Strings.AssignToShownGroupTooltip);
        assignButton.Click += OnAssignToGroupClick;
        grid.Children.Add(assignButton);

        var chip = new Border { Child = grid };
        chip.Classes.Add("gm-chip");
        return chip;
    }

    private TextBlock BuildMemberNameCell()
    {
        var text = new TextBlock();
        text.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        return text;
    }

    /// <summary>
    /// This builds the same control as BuildMemberNameCell: a new TextBlock bound only to
    /// DisplayName.
    /// </summary>
    private TextBlock BuildGroupMemberNameCell()
    {
        var text = new TextBlock();
        text.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        return text;
    }
}
