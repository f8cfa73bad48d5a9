using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Selection;

namespace CongregationDirectoryManager.Desktop.Behaviors;

/////////////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// Attached property that makes DataGrid.SelectedItem survive an ItemsSource swap by reflecting
/// on a configured key property. The behavior records the last non-null selection, and on
/// ItemsSource change, walks the new source for a row whose key property matches it and
/// reselects that row.
/// </summary>
/////////////////////////////////////////////////////////////////////////////////////////
public sealed class GridSelectionPersistence
{
    public static readonly AttachedProperty<string?> SelectionKeyPathProperty =
        AvaloniaProperty.RegisterAttached<GridSelectionPersistence, DataGrid, string?>(
            "SelectionKeyPath");

    private static readonly ConcurrentDictionary<(Type, string), PropertyInfo> _cache = new();
    private static readonly ConditionalWeakTable<DataGrid, SubscriptionState> _state = new();

    /////////////////////////////////////////////////////////////////////////////////////////
    public static void SetSelectionKeyPath(DataGrid grid, string? value) =>
        grid.SetValue(SelectionKeyPathProperty, value);

    /////////////////////////////////////////////////////////////////////////////////////////
    public static string? GetSelectionKeyPath(DataGrid grid) =>
        grid.GetValue(SelectionKeyPathProperty);

    /////////////////////////////////////////////////////////////////////////////////////////
    static GridSelectionPersistence() =>
        SelectionKeyPathProperty.Changed.AddClassHandler<DataGrid>(OnSelectionKeyPathChanged);

    private static void OnSelectionKeyPathChanged(
        DataGrid grid, AvaloniaPropertyChangedEventArgs e)
    {
        // Tear down the previous subscription first; without it, each change of the key path would
        // add another pair of handlers.
        if (_state.TryGetValue(grid, out SubscriptionState? previous))
        {
            grid.PropertyChanged -= previous.PropertyChangedHandler;
            grid.SelectionChanged -= previous.SelectionChangedHandler;
            _state.Remove(grid);
        }

        // A null or empty path turns the behavior off for this grid.
        if (e.NewValue is not string path || string.IsNullOrEmpty(path))
            return;

        SubscriptionState state = new();

        state.SelectionChangedHandler = (sender, args) =>
        {
            // Only the first added item is kept, so with multi-select just one row is restored. A
            // pure removal of a row still in the current source clears the record, so deselecting
            // explicitly is not undone by a reload.
            if (args.AddedItems is { Count: > 0 })
                state.LastSelectedItem = args.AddedItems[0];
            else if (args.RemovedItems is { Count: > 0 }
                     && sender is DataGrid owner
                     && SourceContains(owner.ItemsSource, args.RemovedItems[0]))
                state.LastSelectedItem = null;
        };

        state.PropertyChangedHandler = (sender, args) =>
        {
            if (args.Property != DataGrid.ItemsSourceProperty)
                return;
            if (sender is not DataGrid dg)
                return;

            // The path is captured here, so a later path change goes through a fresh subscription,
            // not this closure.
            OnItemsSourceSwapped(dg, args, path, state);
        };

        grid.SelectionChanged += state.SelectionChangedHandler;
        grid.PropertyChanged += state.PropertyChangedHandler;
        // The weak table lets the grid be collected without explicit teardown.
        _state.AddOrUpdate(grid, state);
    }

    private static void OnItemsSourceSwapped(
        DataGrid grid,
        AvaloniaPropertyChangedEventArgs args,
        string path,
        SubscriptionState state)
    {
        object? lastSelected = state.LastSelectedItem;
        if (lastSelected is null)
        {
            // Clearing the record here and after the key is read below means a selection is
            // restored at most once per swap.
            state.LastSelectedItem = null;
            return;
        }

        // The key is read by reflection by name, so items must expose a public instance property
        // with that name; otherwise nothing is restored.
        PropertyInfo? property = ResolveProperty(lastSelected.GetType(), path);
        if (property is null)
            return;

        object? key = property.GetValue(lastSelected);
        state.LastSelectedItem = null;
        if (key is null)
            return;

        if (args.NewValue is not IEnumerable items)
            return;

        foreach (object? item in items)
        {
            if (item is null)
                continue;
            // Resolved per item type, so mixed item types in one source are each checked. Rows
            // lacking the property are skipped.
            PropertyInfo? itemProperty = ResolveProperty(item.GetType(), path);
            if (itemProperty is null)
                continue;
            // object.Equals compares boxed values, so an int key 5 matches 5 but not a long 5.
            if (!Equals(itemProperty.GetValue(item), key))
                continue;

            // The first match wins; duplicate keys select only the earliest row.
            grid.SelectedItem = item;
            grid.ScrollIntoView(item, null);
            return;
        }
    }

    private static bool SourceContains(IEnumerable? source, object? item)
    {
        if (source is null)
            return false;
        foreach (object? candidate in source)
        {
            if (Equals(candidate, item))
                return true;
        }
        return false;
    }

    private static PropertyInfo? ResolveProperty(Type type, string path)
    {
        // Results are cached per type and path, including null misses, so repeated reloads avoid
        // new reflection lookups.
        return _cache.GetOrAdd(
            (type, path),
            static key => key.Item1.GetProperty(key.Item2, BindingFlags.Public | BindingFlags.Instance));
    }

    private sealed class SubscriptionState
    {
        public object? LastSelectedItem { get; set; }
        public EventHandler<SelectionChangedEventArgs>? SelectionChangedHandler { get; set; }
        public EventHandler<AvaloniaPropertyChangedEventArgs>? PropertyChangedHandler { get; set; }
    }
}
