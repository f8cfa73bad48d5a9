/*
 * Builds in code the control tree for one pioneer row: a grid of header cells bound by property
 * name, and under it a detail panel shown only while the row's IsExpanded is true. Every binding
 * is a path string, so the names must match the row's properties and commands exactly. A wrong
 * name leaves a cell empty or a button inert instead of failing to compile. Small factories create
 * the bound cells, wrapped texts, checkboxes and command buttons.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Desktop.Features.Reports.PioneerAnalysis.Views;

public partial class PioneerAnalysisView
{
    /// <summary>
    /// One pioneer row (a PioneerAnalysisRowViewModel): the nine header columns, and under them the
    /// expandable detail with the illness and vacation summary, the excuse flags, the status
    /// override and the help-conversation note.
    /// </summary>
    private static Control BuildRowTemplate()
    {
        // Column 0 is the 32-pixel expander and column 1 is the star-sized name that takes the
        // remaining width. Columns 2 to 8 have fixed widths, and every Cell index must stay within
        // these nine columns.
        var cells = new Grid { ColumnDefinitions = new ColumnDefinitions("32,*,110,72,76,92,84,180,150") };
        var expand = new ToggleButton { Content = "›", Padding = new Thickness(4, 0) };
        // Left in its default binding mode, so clicking the expander writes IsExpanded back to the
        // row, and the detail panel below follows it.
        expand.Bind(ToggleButton.IsCheckedProperty, new Binding("IsExpanded"));
        cells.Children.Add(expand);
        cells.Children.Add(Cell(1, "DisplayName", false));
        cells.Children.Add(Cell(2, "GroupLabel", false));
        cells.Children.Add(Cell(3, "ServiceHoursDisplay", true));
        cells.Children.Add(Cell(4, "CreditedDisplay", true));
        cells.Children.Add(Cell(5, "MetricDisplay", true));
        var forecast = Cell(6, "TrailingDisplay", true);
        // The 16-pixel right margin keeps the right-aligned forecast figures from touching the
        // status column that follows.
        forecast.Margin = new Thickness(0, 0, 16, 0);
        cells.Children.Add(forecast);
        cells.Children.Add(Cell(7, "StatusLabel", false));
        cells.Children.Add(Cell(8, "MarkerText", false));

        var detail = new StackPanel { Spacing = 6, Margin = new Thickness(32, 6, 0, 10) };
        // Bound to the same IsExpanded as the expander, so the toggle and the panel's visibility
        // always agree.
        detail.Bind(Visual.IsVisibleProperty, new Binding("IsExpanded"));
        detail.Children.Add(Text("SpanLabel"));
        detail.Children.Add(Text("IllnessLabel"));
        detail.Children.Add(Text("VacationLabel"));
        detail.Children.Add(Text("ForwardHintText"));

        var flags = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        flags.Children.Add(Toggle(Strings.PioneerAnalysisMarkerSpecial, "SpecialConsideration", "ToggleSpecialCommand"));
        flags.Children.Add(Toggle(Strings.PioneerAnalysisMarkerLimited, "LimitedCircumstances", "ToggleLimitedCommand"));
        // The four override buttons share one command and differ only by parameter: the first
        // passes an empty key, and the others pass one short key each.
        foreach (var (label, key) in new[] { ("Auto", ""), ("Na dobrej drodze", "good"), ("Poniżej średniej", "avg"), ("Poniżej progu", "below") })
        {
            flags.Children.Add(Action(label, "SetOverrideCommand", key));
        }
        detail.Children.Add(flags);

        var help = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        var date = new CalendarDatePicker();
        // Two-way, like the notes box below, so a picked date and typed notes go back to the row's
        // edit properties.
        date.Bind(CalendarDatePicker.SelectedDateProperty, new Binding("EditHelpDate") { Mode = BindingMode.TwoWay });
        help.Children.Add(date);
        var notes = new TextBox { Width = 360, AcceptsReturn = true };
        notes.Bind(TextBox.TextProperty, new Binding("EditHelpNotes") { Mode = BindingMode.TwoWay });
        help.Children.Add(notes);
        help.Children.Add(Action("Zapisz", "SaveHelpCommand", null));
        help.Children.Add(Action("Wyczyść", "ClearHelpCommand", null));
        detail.Children.Add(help);

        var row = new StackPanel();
        row.Children.Add(cells);
        row.Children.Add(detail);
        return row;
    }

    /// <summary>
    /// The numeric columns are passed alignRight true, so their figures line up on the right edge.
    /// </summary>
    private static TextBlock Cell(int column, string path, bool alignRight)
    {
        var cell = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            TextAlignment = alignRight ? TextAlignment.Right : TextAlignment.Left,
        };
        Grid.SetColumn(cell, column);
        cell.Bind(TextBlock.TextProperty, new Binding(path));
        return cell;
    }

    private static TextBlock Text(string path)
    {
        var text = new TextBlock { TextWrapping = TextWrapping.Wrap };
        text.Bind(TextBlock.TextProperty, new Binding(path));
        return text;
    }

    private static CheckBox Toggle(string label, string isCheckedPath, string commandPath)
    {
        var toggle = new CheckBox { Content = label };
        // One-way: the box never writes the flag itself, and a click runs the bound command, which
        // is left to change the flag.
        toggle.Bind(ToggleButton.IsCheckedProperty, new Binding(isCheckedPath) { Mode = BindingMode.OneWay });
        toggle.Bind(Button.CommandProperty, new Binding(commandPath));
        return toggle;
    }

    private static Button Action(string label, string commandPath, string? parameter)
    {
        // The parameter is a fixed value set directly; only the command is bound.
        var button = new Button { Content = label, CommandParameter = parameter };
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        return button;
    }
}
