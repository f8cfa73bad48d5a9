/*
 * Builds the controls shared by the add/edit dialogs: styled text inputs, labelled field stacks,
 * section labels and two-column rows. It also builds an ISO date field whose text box the calendar
 * flyout fills in. Small helpers validate ISO date strings, reduce blank text to null and turn
 * TextBox text changes into callbacks. Each builder returns new controls; nothing is stored
 * between calls.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Reactive;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Desktop.Controls;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// Shared form-row helpers used by the app's add/edit dialogs.
/// </summary>
internal static class DialogFormParts
{
    /// <summary>
    /// The optional multiline and mono flags only add style classes on top of cd-input; they do not
    /// change AcceptsReturn or the font directly.
    /// </summary>
    internal static TextBox MakeInput(string placeholder, bool multiline = false, bool mono = false)
    {
        var tb = new TextBox
        {
            Classes = { "cd-input" },
            Watermark = placeholder,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        if (multiline) tb.Classes.Add("multiline");
        if (mono) tb.Classes.Add("mono");
        return tb;
    }

    /// <summary>
    /// Builds an ISO date entry (<c>yyyy-MM-dd</c>) with a calendar flyout button and a
    /// hidden error text.
    /// </summary>
    internal static DateFieldParts MakeDateField()
    {
        // MaxLength 10 is exactly the length of a yyyy-MM-dd string such as 2024-03-15.
        var input = new TextBox
        {
            Classes = { "cd-input" },
            Watermark = Strings.IsoDatePlaceholder,
            MaxLength = 10,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };

        var calendar = new Avalonia.Controls.Calendar();
        var flyout = new Flyout { Content = calendar };
        var button = new Button
        {
            Classes = { "cd-date-button" },
            Content = new FluentIcon { Icon = Core.Shared.AppIcon.Calendar },
            Flyout = flyout
        };
        ToolTip.SetTip(button, Strings.PickFromCalendarTooltip);

        // Picking a date writes it as invariant-culture ISO text and closes the flyout. Clearing
        // the selection leaves the text alone, and typed text is never pushed back into the
        // calendar.
        calendar.SelectedDatesChanged += (_, _) =>
        {
            if (calendar.SelectedDate is { } date)
            {
                input.Text = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                flyout.Hide();
            }
        };

        // The error text starts hidden, and nothing here shows it; callers toggle IsVisible after
        // validating.
        var error = new TextBlock
        {
            Classes = { "dialog-field-hint", "danger", "no-italic" },
            Text = Strings.InvalidIsoDateMessage,
            IsVisible = false
        };

        // The text box fills the star column and the button keeps its natural width in the Auto
        // column.
        var inputGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 6
        };
        Grid.SetColumn(input, 0);
        Grid.SetColumn(button, 1);
        inputGrid.Children.Add(input);
        inputGrid.Children.Add(button);

        var container = new StackPanel { Spacing = 4 };
        container.Children.Add(inputGrid);
        container.Children.Add(error);

        return new DateFieldParts(container, input, error);
    }

    /// <summary>True when <paramref name="text"/> is a real <c>yyyy-MM-dd</c> date in 1900–2099.</summary>
    internal static bool IsValidIsoDate(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return false;
        // Exact parsing rejects unpadded or impossible dates: 2024-2-5 and 2023-02-29 both fail.
        if (!DateOnly.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture,
                DateTimeStyles.None, out var date))
            return false;
        // Year bounds are inclusive, so 1900-01-01 and 2099-12-31 pass while 1899-12-31 and
        // 2100-01-01 fail.
        return date.Year is >= 1900 and <= 2099;
    }

    internal static TextBlock Section(string text)
    {
        return new TextBlock
        {
            Text = text,
            Classes = { "cd-section-label" }
        };
    }

    internal static StackPanel Field(string? label, Control control)
    {
        var panel = new StackPanel
        {
            Classes = { "form-field" }
        };
        // The label is skipped only for null or empty; a whitespace label still adds a TextBlock.
        if (!string.IsNullOrEmpty(label))
            panel.Children.Add(new TextBlock { Text = label, Classes = { "cd-field-label" } });
        panel.Children.Add(control);
        return panel;
    }

    /// <summary>
    /// The two columns share the width equally, 8 apart.
    /// </summary>
    internal static Grid TwoColumn(Control left, Control right)
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            ColumnSpacing = 8
        };
        Grid.SetColumn(left, 0);
        Grid.SetColumn(right, 1);
        grid.Children.Add(left);
        grid.Children.Add(right);
        return grid;
    }

    /// <summary>
    /// Whitespace-only input becomes null, and other text is trimmed: "  Ann " gives "Ann".
    /// </summary>
    internal static string? TrimToNull(string? text)
        => string.IsNullOrWhiteSpace(text) ? null : text.Trim();

    /// <summary>
    /// GetObservable also reports the current text when the subscription is made, so onChange runs
    /// once right away and then on each change.
    /// </summary>
    internal static void Subscribe(TextBox tb, Action<string?> onChange)
        => tb.GetObservable(TextBox.TextProperty).Subscribe(new AnonymousObserver<string?>(onChange));

    /// <param name="Container">The outer control to embed in a form (the input row with its calendar button, stacked above the error text).</param>
    /// <param name="Input">The editable ISO date text box.</param>
    /// <param name="Error">The hidden "invalid date" message; toggle <c>IsVisible</c>.</param>
    internal sealed record DateFieldParts(Control Container, TextBox Input, TextBlock Error);
}
