using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;

namespace CongregationDirectoryManager.Desktop.Behaviors;

/// <summary>
/// Makes a whole row of an <see cref="ItemsControl"/> double-tappable: on a double tap it walks
/// up from the event source to the row container, takes that row's <c>DataContext</c> and
/// invokes <see cref="CommandProperty"/>'s command with it if it can execute.
/// </summary>
public sealed class RowDoubleTapBehavior
{
    public static readonly AttachedProperty<ICommand?> CommandProperty =
        AvaloniaProperty.RegisterAttached<RowDoubleTapBehavior, ItemsControl, ICommand?>("Command");

    static RowDoubleTapBehavior()
    {
        CommandProperty.Changed.AddClassHandler<ItemsControl>(OnCommandChanged);
    }

    public static void SetCommand(ItemsControl list, ICommand? value) => list.SetValue(CommandProperty, value);

    public static ICommand? GetCommand(ItemsControl list) => list.GetValue(CommandProperty);

    private static void OnCommandChanged(ItemsControl list, AvaloniaPropertyChangedEventArgs e)
    {
        // Strip first: runs on every (re)assignment — never stack the same handler twice.
        list.DoubleTapped -= OnDoubleTapped;

        // Only a non-null command subscribes, so setting the property to null leaves the list with
        // no handler.
        if (e.NewValue is ICommand)
        {
            list.DoubleTapped += OnDoubleTapped;
        }
    }

    private static void OnDoubleTapped(object? sender, TappedEventArgs e)
    {
        if (sender is not ItemsControl list)
        {
            return;
        }

        // The command is read again at tap time, so a replaced command is the one that runs.
        if (GetCommand(list) is not { } command)
        {
            return;
        }

        // A source that isn't a Visual becomes null, and no row is found.
        var item = FindRow(list, e.Source as Visual);

        // Taps on empty space, on a button or outside any row container run nothing.
        if (item is not null && command.CanExecute(item))
        {
            command.Execute(item);
        }
    }

    /// <summary>
    /// Walks up from the tapped visual to the first ancestor that is one of
    /// <paramref name="list"/>'s item containers and returns its <c>DataContext</c>.
    /// The walk stops at the first <c>Button</c> — a tap on a button inside a row is
    /// that button's, and must not also run the row's command.
    /// </summary>
    private static object? FindRow(ItemsControl list, Visual? tapped)
    {
        // The walk stops at the list itself, so its own chrome never counts as a row.
        for (var visual = tapped; visual is not null && visual != list; visual = visual.GetVisualParent())
        {
            if (visual is Button)
            {
                return null;
            }

            // Only this list's containers give an index of 0 or more, so a nested list's row is
            // skipped and the walk reaches the outer row.
            if (visual is Control control && list.IndexFromContainer(control) >= 0)
            {
                return control.DataContext;
            }
        }

        return null;
    }
}
