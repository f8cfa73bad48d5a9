/*
 * Builds, in code, a card where a user enters a number of meetings and a combined attendance
 * total, under a header showing a title and a formatted average. Every value comes from a binding
 * resolved against the DataContext the card inherits. The two text boxes write edits back, while
 * the title and average only display. Each call returns a newly built card tree.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Desktop.Features.MeetingAttendance.Views;

public partial class MeetingAttendanceView : UserControl
{
    /// <summary>
    /// Bindings are path-only, so they resolve against the card's DataContext, which must expose
    /// Title, AverageDisplay, CountText and TotalText (a ManualMeetingTotalsViewModel).
    /// </summary>
    private static Control BuildMeetingCard()
    {
        var card = new Border
        {
            Margin = new Thickness(0, 0, 0, 0)
        };
        card.Classes.Add("card");

        var content = new StackPanel();
        card.Child = content;

        // The star column takes the leftover width, so the title fills the left side and the
        // average stays right-aligned in the auto-sized column. The bottom margin of 12 separates
        // the header from the fields.
        var headerGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(0, GridUnitType.Auto))
            },
            Margin = new Thickness(0, 0, 0, 12)
        };
        content.Children.Add(headerGrid);

        var title = new TextBlock
        {
            FontSize = 14,
            FontWeight = FontWeight.SemiBold
        };
        Grid.SetColumn(title, 0);
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        headerGrid.Children.Add(title);

        var average = new TextBlock();
        Grid.SetColumn(average, 1);
        average.Classes.Add("att-card-stat");
        // StringFormat shapes only the displayed text of AverageDisplay.
        average.Bind(TextBlock.TextProperty, new Binding("AverageDisplay")
        {
            StringFormat = Strings.MeetingAverageFormat
        });
        headerGrid.Children.Add(average);

        var meetingsLabel = new TextBlock
        {
            Text = Strings.MeetingNumberOfMeetings
        };
        meetingsLabel.Classes.Add("cd-field-label");
        content.Children.Add(meetingsLabel);

        // A fixed width of 220 with left alignment stops the box from stretching across the full
        // width of the vertical stack panel.
        var meetingsInput = new TextBox
        {
            Width = 220,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        meetingsInput.Classes.Add("cd-input");
        // TwoWay writes each edit back to the bound CountText property.
        meetingsInput.Bind(TextBox.TextProperty, new Binding("CountText")
        {
            Mode = BindingMode.TwoWay
        });
        // Set after the binding, this margin spaces the count box from the attendance label below
        // it. The last box has no margin because nothing follows it.
        meetingsInput.Margin = new Thickness(0, 0, 0, 12);
        content.Children.Add(meetingsInput);

        var attendanceLabel = new TextBlock
        {
            Text = Strings.MeetingTotalAttendanceCombined
        };
        attendanceLabel.Classes.Add("cd-field-label");
        content.Children.Add(attendanceLabel);

        var attendanceInput = new TextBox
        {
            Width = 220,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        attendanceInput.Classes.Add("cd-input");
        // Works like the count box: edits flow two-way into TotalText.
        attendanceInput.Bind(TextBox.TextProperty, new Binding("TotalText")
        {
            Mode = BindingMode.TwoWay
        });
        content.Children.Add(attendanceInput);

        // The Border is the root, so it becomes the card's only returned control.
        return card;
    }

    /// <summary>The manual monthly-totals card shown instead of the meeting grid.</summary>
    private static Control CreateSecondaryTemplateContent() => BuildMeetingCard();
}
