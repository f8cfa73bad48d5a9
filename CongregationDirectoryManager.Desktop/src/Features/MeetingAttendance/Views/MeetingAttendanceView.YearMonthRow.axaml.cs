/*
 * Builds in code the template for one month of the yearly attendance summary: a bordered grid with
 * the month name, converted from its ordinal, in column 0 and meeting count, total and average
 * from the bound Stats in columns 1–3. The number cells and a spanning no-data message bind
 * visibility to Stats.HasData in opposite directions, so only one set shows at a time. All
 * bindings resolve against whatever DataContext the row receives.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Desktop.Converters;

namespace CongregationDirectoryManager.Desktop.Features.MeetingAttendance.Views;

public partial class MeetingAttendanceView : UserControl
{
    // ── Yearly summary row (one month) ───────────────────────────────────

    private static Border BuildYearMonthRow()
    {
        var row = new Border();
        row.Classes.Add("att-year-row");

        // Column 0 takes the remaining width; the Auto columns size to the fixed widths of the
        // number cells.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto,Auto"),
            Margin = new Thickness(12, 6, 12, 6)
        };
        row.Child = grid;

        // Month name
        var monthLabel = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(monthLabel, 0);
        monthLabel.Bind(TextBlock.TextProperty, new Binding("Month")
        {
            Converter = OrdinalToMonthNameConverter.Instance
        });
        grid.Children.Add(monthLabel);

        // Meeting count, total attendance, average
        grid.Children.Add(BuildYearNumberCell(1, 70, new Binding("Stats.MeetingCount")));
        grid.Children.Add(BuildYearNumberCell(2, 80, new Binding("Stats.TotalAttendance")));
        // A null average renders as a dash instead of empty text.
        grid.Children.Add(BuildYearNumberCell(3, 56, new Binding("Stats.AverageAttendance")
        {
            TargetNullValue = "—"
        }));

        // Shown instead of the numbers when the month has no data
        var noDataText = new TextBlock { Text = Strings.MeetingNoData };
        noDataText.Classes.Add("att-blank");
        Grid.SetColumn(noDataText, 1);
        // Spanning columns 1–3 lets the message fill the space the hidden number cells leave.
        Grid.SetColumnSpan(noDataText, 3);
        noDataText.Bind(Visual.IsVisibleProperty, new Binding("!Stats.HasData"));
        grid.Children.Add(noDataText);

        return row;
    }

    private static TextBlock BuildYearNumberCell(int column, double width, Binding textBinding)
    {
        var cell = new TextBlock { Width = width };
        Grid.SetColumn(cell, column);
        cell.Classes.Add("att-year-num");
        cell.Bind(TextBlock.TextProperty, textBinding);
        // The cell hides itself when the month has no data.
        cell.Bind(Visual.IsVisibleProperty, new Binding("Stats.HasData"));
        return cell;
    }
}
