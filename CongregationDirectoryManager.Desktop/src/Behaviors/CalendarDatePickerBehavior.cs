using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CongregationDirectoryManager.Core.Localization;

namespace CongregationDirectoryManager.Desktop.Behaviors;

/// <summary>
/// Opt-in rescue for CalendarDatePickers: accepts hand-typed dates in several lenient formats,
/// commits the typed text when the user clicks outside the picker, and flags text that does not
/// parse with a warning border and tooltip instead of letting the picker throw.
/// Enable with <c>behaviors:CalendarDatePickerBehavior.Enhance="True"</c> on a <c>&lt;CalendarDatePicker&gt;</c>.
/// Only years 1900–2100 are accepted.
/// </summary>
#pragma warning disable CS1591
public sealed class CalendarDatePickerBehavior
{
    private const string InvalidClass = "date-invalid";
    private const string DangerBrushKey = "App.DangerBorderBrush";
    private const string FocusedThicknessKey = "TextControlBorderThemeThicknessFocused";
    private const int EarliestSaneYear = 1900;
    private const int LatestSaneYear = 2100;
    private const string FieldBorderName = "Background"; // inner field Border of the picker template

    // Lenient formats tried after the picker's display format.
    private static readonly string[] TypedDateFormats =
    [
        // Day-first with four-digit year.
        "d.M.yyyy", "d-M-yyyy", "d/M/yyyy",
        // ISO-like and compact forms.
        "yyyy-MM-dd", "yyyy.MM.dd", "yyyyMMdd", "ddMMyyyy",
        // Day-first with two-digit year.
        "d.M.yy", "d-M-yy", "d/M/yy"
    ];

    public static readonly AttachedProperty<bool> EnhanceProperty =
        AvaloniaProperty.RegisterAttached<CalendarDatePickerBehavior, CalendarDatePicker, bool>("Enhance", false);

    // Holds the root-level outside-click subscription for an enhanced picker.
    private static readonly AttachedProperty<IDisposable?> OutsideWatchProperty =
        AvaloniaProperty.RegisterAttached<CalendarDatePickerBehavior, CalendarDatePicker, IDisposable?>("OutsideWatch");

    public static void SetEnhance(CalendarDatePicker picker, bool value) => picker.SetValue(EnhanceProperty, value);
    public static bool GetEnhance(CalendarDatePicker picker) => picker.GetValue(EnhanceProperty);

    static CalendarDatePickerBehavior()
    {
        EnhanceProperty.Changed.AddClassHandler<CalendarDatePicker>(OnEnhanceChanged);
    }

    private static void OnEnhanceChanged(CalendarDatePicker picker, AvaloniaPropertyChangedEventArgs e)
    {
        // Every handler is detached first, so setting Enhance to true twice never subscribes
        // twice, and setting it to false leaves nothing attached.
        picker.DateValidationError -= OnDateValidationError;
        picker.SelectedDateChanged -= OnSelectedDateChanged;
        picker.DataContextChanged -= OnDataContextChanged;
        picker.AttachedToVisualTree -= OnAttachedToVisualTree;
        picker.DetachedFromVisualTree -= OnDetachedFromVisualTree;
        StopWatchingOutsideClicks(picker);
        if (e.NewValue is true)
        {
            picker.DateValidationError += OnDateValidationError;
            picker.SelectedDateChanged += OnSelectedDateChanged;
            picker.DataContextChanged += OnDataContextChanged;
            picker.AttachedToVisualTree += OnAttachedToVisualTree;
            picker.DetachedFromVisualTree += OnDetachedFromVisualTree;
            // Watch for clicks anywhere outside the picker.
            StartWatchingOutsideClicks(picker);
        }
    }

    // ---- Outside-click watch (root-level) ----

    private static void OnAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        if (sender is CalendarDatePicker picker) StartWatchingOutsideClicks(picker);
    }

    private static void OnDetachedFromVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        if (sender is CalendarDatePicker picker) StopWatchingOutsideClicks(picker);
    }

    /// <summary>
    /// Outside the visual tree there is no TopLevel, so this does nothing; OnAttachedToVisualTree
    /// calls it again once the picker is attached.
    /// </summary>
    private static void StartWatchingOutsideClicks(CalendarDatePicker picker)
    {
        // Replaces any earlier subscription instead of stacking a second root handler.
        StopWatchingOutsideClicks(picker);
        var top = TopLevel.GetTopLevel(picker);
        if (top is null) return;

        // Tunnel on the root so we observe the click before whatever the user clicked got it.
        var sub = top.AddDisposableHandler(
            InputElement.PointerPressedEvent,
            (_, args) => OnRootPointerPressed(picker, args),
            RoutingStrategies.Tunnel,
            handledEventsToo: false);
        // Stored on the picker so that detaching or switching Enhance off can dispose it.
        picker.SetValue(OutsideWatchProperty, sub);
    }

    private static void StopWatchingOutsideClicks(CalendarDatePicker picker)
    {
        picker.GetValue(OutsideWatchProperty)?.Dispose();
        picker.SetValue(OutsideWatchProperty, null);
    }

    private static void OnRootPointerPressed(CalendarDatePicker picker, PointerPressedEventArgs e)
    {
        // Every enhanced picker in the window sees each root click, so only the picker holding
        // focus commits.
        if (!picker.IsKeyboardFocusWithin) return;
        // Click landed on this picker or inside it — keep focus, do nothing.
        if (e.Source is Visual src && (ReferenceEquals(src, picker) || picker.IsVisualAncestorOf(src)))
            return;

        CommitTypedText(picker);
    }

    /// <summary>
    /// Commits the picker's own text box as if Enter were pressed: parse it, or clear if
    /// empty, or mark invalid. Leaves <c>SelectedDate</c> alone when the text is unchanged/unparseable.
    /// </summary>
    private static void CommitTypedText(CalendarDatePicker picker)
    {
        var tb = picker.FindDescendantOfType<TextBox>();
        // Without a focused text box there is no typed text in progress to commit.
        if (tb is null || !tb.IsFocused) return;

        var text = tb.Text?.Trim() ?? string.Empty;

        if (text.Length == 0)
        {
            // User cleared the box deliberately — that is a legitimate "cleared" state.
            if (picker.SelectedDate is not null)
                picker.SetCurrentValue(CalendarDatePicker.SelectedDateProperty, null);
            ClearInvalid(picker);
            return;
        }

        // The custom format string is used only when the picker displays in Custom format;
        // otherwise only the lenient list is tried.
        var displayFormat = picker.SelectedDateFormat == CalendarDatePickerFormat.Custom
            ? picker.CustomDateFormatString
            : null;
        if (TryParseTypedDate(text, displayFormat, out var date))
        {
            // SetCurrentValue changes the date without replacing a binding on SelectedDate, and
            // skipping an equal value avoids a redundant change notification.
            if (picker.SelectedDate != date)
                picker.SetCurrentValue(CalendarDatePicker.SelectedDateProperty, date);
            ClearInvalid(picker);
        }
        else
        {
            MarkInvalid(picker);
        }
    }

    /// <summary>
    /// Example: "05032024" fails yyyyMMdd (month 20) and matches ddMMyyyy as 5 March 2024. The
    /// first matching format decides, and an exact match outside 1900–2100 returns false without
    /// trying the relaxed parse.
    /// </summary>
    internal static bool TryParseTypedDate(string text, string? displayFormat, out DateTime date)
    {
        // 1) The picker's display format (if custom) first, then the lenient formats.
        var formats = string.IsNullOrEmpty(displayFormat)
            ? TypedDateFormats
            : [displayFormat, .. TypedDateFormats];
        if (DateTime.TryParseExact(text, formats, CultureInfo.CurrentCulture,
                DateTimeStyles.None, out date))
        {
            return IsSaneYear(date);
        }

        // 2) Relaxed culture-aware parse, still strict year.
        return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out date)
               && IsSaneYear(date);
    }

    private static bool IsSaneYear(DateTime date)
    {
        var year = date.Year;
        // Both bounds are inclusive.
        return year >= EarliestSaneYear && year <= LatestSaneYear;
    }

    private static void OnDateValidationError(object? sender, CalendarDatePickerDateValidationErrorEventArgs e)
    {
        if (sender is not CalendarDatePicker picker) return;
        // Unparseable text would otherwise make the picker throw.
        e.ThrowException = false; // do NOT throw; mark the field instead.
        MarkInvalid(picker);
    }

    private static void MarkInvalid(CalendarDatePicker picker)
    {
        // Added only once, so repeated marking stays idempotent.
        if (!picker.Classes.Contains(InvalidClass)) picker.Classes.Add(InvalidClass);
        ToolTip.SetTip(picker, Strings.DateInvalidTooltip);

        // Force-style the inner field border of the template.
        if (FindFieldBorder(picker) is { } fieldBorder)
        {
            // Binding to the resource rather than copying it lets the border follow theme changes
            // while it is marked; ClearInvalid removes these local values.
            fieldBorder.Bind(Border.BorderBrushProperty, picker.GetResourceObservable(DangerBrushKey));
            fieldBorder.Bind(Border.BorderThicknessProperty, picker.GetResourceObservable(FocusedThicknessKey));
        }
    }

    private static void OnSelectedDateChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is CalendarDatePicker picker)
        {
            // Any new date, including one picked from the calendar, removes the warning.
            ClearInvalid(picker);
            // When the date was cleared, refresh the text box as well.
            ClearTextWhenDateNull(picker);
        }
    }

    private static void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (sender is not CalendarDatePicker picker) return;
        // A picker reused for another record drops the previous record's warning and stale text.
        ClearInvalid(picker);
        ClearTextWhenDateNull(picker);
    }

    private static void ClearInvalid(CalendarDatePicker picker)
    {
        picker.Classes.Remove(InvalidClass);
        ToolTip.SetTip(picker, null);
        if (FindFieldBorder(picker) is { } fieldBorder)
        {
            fieldBorder.ClearValue(Border.BorderBrushProperty);
            fieldBorder.ClearValue(Border.BorderThicknessProperty);
        }
    }

    /// <summary>
    /// If the template has no border by this name, only the class and tooltip mark the field.
    /// </summary>
    private static Border? FindFieldBorder(CalendarDatePicker picker) =>
        picker.GetVisualDescendants().OfType<Border>().FirstOrDefault(b => b.Name == FieldBorderName);

    internal static void ClearTextWhenDateNull(CalendarDatePicker picker)
    {
        // Defer to the dispatcher so it runs after the template/visual tree has settled
        // (TextBox descendants can be null mid-binding/layout).
        Dispatcher.UIThread.Post(() =>
        {
            if (picker.SelectedDate is null
                && picker.FindDescendantOfType<TextBox>() is { } tb)
            {
                tb.Text = string.Empty;
            }
        });
    }
}
#pragma warning restore CS1591
