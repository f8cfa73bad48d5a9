using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using System;
using System.Linq;

namespace CongregationDirectoryManager.Desktop.Behaviors;

/// <summary>
/// Makes the Tab key move from cell to cell in a <see cref="DataGrid"/>, the way it does on
/// desktop — instead of jumping straight past the whole grid to the next control on the window.
/// Shift+Tab moves back. When there is no next (or previous) cell, the key is left alone so
/// focus leaves the grid.
/// </summary>
public sealed class GridTabNavigationBehavior
{
    public static readonly AttachedProperty<bool> EnabledProperty =
        AvaloniaProperty.RegisterAttached<GridTabNavigationBehavior, DataGrid, bool>("Enabled");

    static GridTabNavigationBehavior()
    {
        EnabledProperty.Changed.AddClassHandler<DataGrid>(OnEnabledChanged);
    }

    public static void SetEnabled(DataGrid grid, bool value) => grid.SetValue(EnabledProperty, value);

    public static bool GetEnabled(DataGrid grid) => grid.GetValue(EnabledProperty);

    private static void OnEnabledChanged(DataGrid grid, AvaloniaPropertyChangedEventArgs e)
    {
        // Idempotent: strip any prior wiring before (re)applying, so toggling never doubles
        // the handler.
        grid.RemoveHandler(InputElement.KeyDownEvent, OnKeyDown);

        if (e.NewValue is true)
        {
            // Tunnel routing lets the grid see Tab on the way down, before the focused cell's
            // editor can act on it.
            grid.AddHandler(InputElement.KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
        }
    }

    private static void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // Plain Tab or Shift+Tab only — Ctrl/Alt chords stay free for other shortcuts.
        if (e.Handled || e.Key != Key.Tab || (e.KeyModifiers & ~KeyModifiers.Shift) != KeyModifiers.None)
        {
            return;
        }

        if (sender is not DataGrid grid)
        {
            return;
        }

        // Only genuinely focusable, visible, enabled controls inside this grid's cells.
        var cells = grid.GetVisualDescendants().OfType<Control>().Where(IsCellTabStop).ToList();

        if (cells.Count == 0)
        {
            return;
        }

        var focused = TopLevel.GetTopLevel(grid)?.FocusManager?.GetFocusedElement() as Control;
        // Focus outside every cell, including on the grid itself, gives -1, and Tab is then left
        // to default navigation.
        var current = focused == null ? -1 : cells.IndexOf(focused);

        if (current < 0)
        {
            return;
        }

        var next = e.KeyModifiers.HasFlag(KeyModifiers.Shift) ? current - 1 : current + 1;

        // With 4 cells, Tab on index 3 gives 4 and Shift+Tab on index 0 gives -1, so focus leaves
        // the grid.
        if (next < 0 || next >= cells.Count)
        {
            return;
        }

        cells[next].Focus(NavigationMethod.Tab);
        // Marked handled only after a move, so default navigation doesn't move focus a second
        // time.
        e.Handled = true;
    }

    private static bool IsCellTabStop(Control control)
    {
        return control.Focusable
            && control.IsEffectivelyVisible
            && control.IsEnabled
            && control.FindAncestorOfType<DataGridCell>() != null;
    }
}
