using System;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;

namespace CongregationDirectoryManager.Desktop.Behaviors;

/////////////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Action a calendar quick button performs.
/// </summary>
/////////////////////////////////////////////////////////////////////////////////////////
public enum CalendarQuickAction
{
    None,
    /// <summary>Select + navigate to the current month and close the popup.</summary>
    Today,
    /// <summary>Clear the selection without navigating.</summary>
    Clear,
}

/////////////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Attached property that turns a Button into a calendar quick action button. Subscribes to
/// the button's own Click event when Action != None and walks the visual tree from the button
/// to its hosting Calendar at click time.
/// </summary>
/// <example>
/// <code>&lt;Button cdm:CalendarQuickActionBehavior.Action="Today" Content="Today"/&gt;</code>
/// </example>
/////////////////////////////////////////////////////////////////////////////////////////
public sealed class CalendarQuickActionBehavior
{
    public static readonly AttachedProperty<CalendarQuickAction> ActionProperty =
        AvaloniaProperty.RegisterAttached<CalendarQuickActionBehavior, Button, CalendarQuickAction>(
            "Action");

    /////////////////////////////////////////////////////////////////////////////////////////
    public static void SetAction(Button button, CalendarQuickAction value) =>
        button.SetValue(ActionProperty, value);

    /////////////////////////////////////////////////////////////////////////////////////////
    public static CalendarQuickAction GetAction(Button button) =>
        button.GetValue(ActionProperty);

    static CalendarQuickActionBehavior() =>
        ActionProperty.Changed.AddClassHandler<Button>(OnActionChanged);

    private static void OnActionChanged(Button button, AvaloniaPropertyChangedEventArgs e)
    {
        // Always unsubscribe first so setting the action twice, or switching between actions,
        // never leaves two Click handlers attached.
        button.Click -= OnClick;
        if (e.NewValue is CalendarQuickAction action && action != CalendarQuickAction.None)
            button.Click += OnClick;
    }

    private static void OnClick(object? sender, RoutedEventArgs e)
    {
        if (sender is not Button button) return;
        // The button must sit inside a Calendar's visual tree; a button placed anywhere else does
        // nothing.
        if (button.FindAncestorOfType<Calendar>() is not { } calendar) return;
        // Looked up through the logical tree because the calendar lives in the picker's popup,
        // which is a separate visual tree.
        CalendarDatePicker? picker = calendar.FindLogicalAncestorOfType<CalendarDatePicker>();

        switch (GetAction(button))
        {
            case CalendarQuickAction.Today:
                DateTime today = DateTime.Today;
                // DisplayDate is moved before selecting so the calendar shows today's month.
                // SetCurrentValue keeps any existing bindings on these properties.
                calendar.SetCurrentValue(Calendar.DisplayDateProperty, today);
                calendar.SetCurrentValue(Calendar.SelectedDateProperty, (DateTime?)today);
                break;
            case CalendarQuickAction.Clear:
                calendar.SetCurrentValue(Calendar.SelectedDateProperty, (DateTime?)null);
                if (picker is not null)
                {
                    // Clearing the calendar alone is not enough, since the picker keeps its own
                    // SelectedDate and text.
                    picker.SetCurrentValue(CalendarDatePicker.SelectedDateProperty, (DateTime?)null);
                    CalendarDatePickerBehavior.ClearTextWhenDateNull(picker);
                }
                break;
            default:
                // Returning here skips the close step, so an unknown action leaves the popup open.
                return;
        }

        // A picker closes through IsDropDownOpen so its own state stays in step; a bare Popup is
        // closed directly.
        if (picker is not null)
        {
            picker.SetCurrentValue(CalendarDatePicker.IsDropDownOpenProperty, false);
        }
        else if (calendar.FindLogicalAncestorOfType<Popup>() is { } popup)
        {
            popup.Close();
        }
    }
}
