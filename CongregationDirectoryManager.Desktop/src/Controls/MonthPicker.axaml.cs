/*
 * A reusable month navigator: five styled properties let a parent view supply a month label,
 * previous and next commands, and a flag for each direction. The control holds no logic of its
 * own, and its values come only from whatever sets or binds them.
 */
using Avalonia;
using Avalonia.Controls;
using System.Windows.Input;

namespace CongregationDirectoryManager.Desktop.Controls;

public partial class MonthPicker : UserControl
{
    /// <summary>
    /// Defaults to null, and nothing here formats a date, so the caller supplies the finished text.
    /// </summary>
    public static readonly StyledProperty<string?> MonthTextProperty =
        AvaloniaProperty.Register<MonthPicker, string?>(nameof(MonthText));

    public static readonly StyledProperty<ICommand?> PreviousCommandProperty =
        AvaloniaProperty.Register<MonthPicker, ICommand?>(nameof(PreviousCommand));

    public static readonly StyledProperty<ICommand?> NextCommandProperty =
        AvaloniaProperty.Register<MonthPicker, ICommand?>(nameof(NextCommand));

    /// <summary>
    /// Registered without a default, so both flags read false until set.
    /// </summary>
    public static readonly StyledProperty<bool> CanGoPreviousProperty =
        AvaloniaProperty.Register<MonthPicker, bool>(nameof(CanGoPrevious));

    public static readonly StyledProperty<bool> CanGoNextProperty =
        AvaloniaProperty.Register<MonthPicker, bool>(nameof(CanGoNext));

    public string? MonthText
    {
        // Bindings and styles write through the property system, not these wrappers, so logic
        // added to a setter would be skipped.
        get => GetValue(MonthTextProperty);
        set => SetValue(MonthTextProperty, value);
    }

    public ICommand? PreviousCommand
    {
        get => GetValue(PreviousCommandProperty);
        set => SetValue(PreviousCommandProperty, value);
    }

    public ICommand? NextCommand
    {
        get => GetValue(NextCommandProperty);
        set => SetValue(NextCommandProperty, value);
    }

    public bool CanGoPrevious
    {
        get => GetValue(CanGoPreviousProperty);
        set => SetValue(CanGoPreviousProperty, value);
    }

    public bool CanGoNext
    {
        get => GetValue(CanGoNextProperty);
        set => SetValue(CanGoNextProperty, value);
    }

    public MonthPicker()
    {
        // Loads the paired axaml layout.
        InitializeComponent();
    }
}
