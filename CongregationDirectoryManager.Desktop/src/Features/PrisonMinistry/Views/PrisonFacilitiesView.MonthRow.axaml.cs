/*
 * Builds in code the visual tree for one month row of the prison-facility table: a bordered
 * six-column grid holding the month label with a current-month marker, three count boxes, a notes
 * box and a link button. Every binding reads from the row's data context, a month item, except the
 * button's command, which comes from the enclosing UserControl's view model. BuildMonthRow calls
 * BuildCountBox once per count column, so columns 1 to 3 share styling, validation class and edit
 * rules.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Desktop.Features.PrisonMinistry.Views;

/// <summary>Calendar of prison-facility visits (month × counters).</summary>
public partial class PrisonFacilitiesView : UserControl
{
    /// <summary>Builds one month row of the table.</summary>
    private static Control BuildMonthRow()
    {
        var row = new Border();
        row.Classes.Add("pr-row-divider");
        row.BindClass("is-current", new Binding("IsCurrent"), null);
        row.BindClass("is-future", new Binding("IsFuture"), null);

        var grid = new Grid();
        grid.Classes.Add("pr-table-row");
        // Columns 0 and 4 split the width left after the three 110-pixel columns and the
        // auto-sized button column in a 1.4:2 ratio; with 680 pixels left, the month gets 280 and
        // the notes 400.
        grid.ColumnDefinitions = new ColumnDefinitions
        {
            new ColumnDefinition(new GridLength(1.4, GridUnitType.Star)),
            new ColumnDefinition(new GridLength(110, GridUnitType.Pixel)),
            new ColumnDefinition(new GridLength(110, GridUnitType.Pixel)),
            new ColumnDefinition(new GridLength(110, GridUnitType.Pixel)),
            new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
            new ColumnDefinition(GridLength.Auto),
        };
        row.Child = grid;

        var monthPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetColumn(monthPanel, 0);
        grid.Children.Add(monthPanel);

        var monthLabel = new TextBlock();
        monthLabel.Bind(TextBlock.TextProperty, new Binding("MonthLabel"));
        monthPanel.Children.Add(monthLabel);

        var nowLabel = new TextBlock();
        nowLabel.Classes.Add("pr-now");
        // The marker appears under the same IsCurrent flag that adds the is-current class to the
        // border.
        nowLabel.Bind(IsVisibleProperty, new Binding("IsCurrent"));
        nowLabel.Text = Strings.PrisonMonthCurrent;
        monthPanel.Children.Add(nowLabel);

        // Each column index must match a position in the ColumnDefinitions above, here 1 to 3.
        grid.Children.Add(BuildCountBox(1, "InterestedText", Strings.PrisonColumnInterested));
        grid.Children.Add(BuildCountBox(2, "PublishersText", Strings.PrisonColumnPublishers));
        grid.Children.Add(BuildCountBox(3, "BaptizedText", Strings.PrisonColumnBaptized));

        var notes = new TextBox();
        Grid.SetColumn(notes, 4);
        notes.Bind(IsEnabledProperty, new Binding("IsEditable"));
        // With LostFocus, Note is written back only when the box loses focus, not on each
        // keystroke.
        notes.Bind(TextBox.TextProperty, new Binding("Note")
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
        });
        AutomationProperties.SetName(notes, Strings.PrisonColumnNotes);
        grid.Children.Add(notes);

        var fromList = new Button();
        Grid.SetColumn(fromList, 5);
        fromList.Classes.Add("link");
        fromList.VerticalAlignment = VerticalAlignment.Center;
        // The button is hidden, not disabled, when the month is not editable, unlike the text
        // boxes.
        fromList.Bind(IsVisibleProperty, new Binding("IsEditable"));
        // The row's own DataContext is the month item, so the command is looked up on the nearest
        // ancestor UserControl's DataContext instead.
        fromList.Bind(Button.CommandProperty, new Binding("DataContext.FillMonthFromListCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(UserControl),
            },
        });
        // An empty Binding passes the month item itself as the command parameter.
        fromList.Bind(Button.CommandParameterProperty, new Binding());
        fromList.Content = Strings.PrisonMonthFromList;
        ToolTip.SetTip(fromList, Strings.PrisonMonthFromListTooltip);
        grid.Children.Add(fromList);

        return row;
    }

    private static TextBox BuildCountBox(int column, string path, string automationName)
    {
        var box = new TextBox();
        Grid.SetColumn(box, column);
        box.Classes.Add("pr-num");
        // IsInvalid is read from the same month item, so one flag marks all three count boxes of a
        // row at once.
        box.BindClass("is-invalid", new Binding("IsInvalid"), null);
        box.Bind(IsEnabledProperty, new Binding("IsEditable"));
        // The caller supplies the path, such as InterestedText for column 1.
        box.Bind(TextBox.TextProperty, new Binding(path)
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
        });
        // The dash watermark shows only while the box text is empty.
        box.Watermark = "—";
        AutomationProperties.SetName(box, automationName);
        return box;
    }
}
