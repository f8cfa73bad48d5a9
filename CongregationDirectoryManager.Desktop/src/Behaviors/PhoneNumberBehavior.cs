using Avalonia;
using Avalonia.Controls;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Behaviors;

/// <summary>
/// Applies the shared phone/fax normalization rule (<see cref="PhoneNumberFormatting"/>)
/// to a <see cref="TextBox"/>'s text when it loses focus, so a hand-typed number is
/// stored in the same form as the rest of the app produces.
/// Silent and idempotent — it writes back only when the result differs from what's shown.
/// </summary>
public sealed class PhoneNumberBehavior
{
    public static readonly AttachedProperty<bool> NormalizeProperty =
        AvaloniaProperty.RegisterAttached<PhoneNumberBehavior, TextBox, bool>("Normalize");

    static PhoneNumberBehavior()
    {
        NormalizeProperty.Changed.AddClassHandler<TextBox>(OnNormalizeChanged);
    }

    public static void SetNormalize(TextBox textBox, bool value) =>
        textBox.SetValue(NormalizeProperty, value);

    public static bool GetNormalize(TextBox textBox) =>
        textBox.GetValue(NormalizeProperty);

    private static void OnNormalizeChanged(TextBox textBox, AvaloniaPropertyChangedEventArgs e)
    {
        // Strip first so toggling never double-subscribes.
        textBox.LostFocus -= OnLostFocus;

        if (e.NewValue is true)
        {
            textBox.LostFocus += OnLostFocus;
        }
    }

    private static void OnLostFocus(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // Empty or null text is left as is, so a blank field stays blank.
        if (sender is not TextBox textBox || string.IsNullOrEmpty(textBox.Text))
        {
            return;
        }

        // This runs on every focus loss, including on text that was normalized earlier.
        var normalized = PhoneNumberFormatting.Normalize(textBox.Text);

        // Writing only on an ordinal difference means an unchanged number never triggers a Text
        // change or its binding update.
        if (!string.Equals(normalized, textBox.Text, System.StringComparison.Ordinal))
        {
            textBox.Text = normalized;
        }
    }
}
