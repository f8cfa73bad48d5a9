using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// Partial code-behind for the shared publisher picker — drag-and-drop
/// between the two list panes on top of the view model's double-click and
/// remove-button transfer handling.
/// </summary>
/// <remarks>
/// <para>
/// A chip dropped into the left pane returns to Available, a chip dropped
/// into the right pane joins Selected. All model knowledge comes in through
/// <see cref="PublisherPickerViewModel"/>.
/// </para>
/// <para>
/// Live hit-testing goes through Avalonia's
/// <see cref="DragDrop.DoDragDropAsync(PointerEventArgs, IDataTransfer, DragDropEffects)"/>.
/// The tunnelling pointer handlers here are registered on the view itself and
/// fire before any descendant's own Pressed handler, so pressing inside a
/// chip's remove button is recognised by the button-ancestor check and never
/// arms a drag.
/// </para>
/// </remarks>
public partial class PublisherPickerView : UserControl
{
    /// <summary>How far the pointer must travel from the press point before the press becomes a drag.</summary>
    private const double DragThreshold = 4;

    /// <summary>The chip currently being dragged; null when no drag is in flight.</summary>
    private PublisherPickerItem? _draggedItem;

    /// <summary>The chip pressed while <see cref="_pressArgs"/> is armed; null once the press lands, double-taps, or becomes a drag.</summary>
    private PublisherPickerItem? _pendingItem;

    /// <summary>Where the pending press started, for the drag-threshold check.</summary>
    private Point _pressPoint;

    /// <summary>The pending press's args, re-used to start <see cref="DragDrop.DoDragDropAsync(PointerEventArgs, IDataTransfer, DragDropEffects)"/>.</summary>
    private PointerPressedEventArgs? _pressArgs;

    /// <summary>The drop zone currently tagged as the drag target, so <see cref="ClearOver"/> can untag it.</summary>
    private Border? _overZone;

    public PublisherPickerView()
    {
        InitializeComponent();

        AddHandler(InputElement.PointerPressedEvent, OnPointerPressed, RoutingStrategies.Tunnel);
        AddHandler(InputElement.PointerMovedEvent, OnPointerMoved, RoutingStrategies.Tunnel);
        AddHandler(InputElement.PointerReleasedEvent, OnPointerReleased, RoutingStrategies.Tunnel);
        AddHandler(InputElement.DoubleTappedEvent, OnDoubleTapped, RoutingStrategies.Direct | RoutingStrategies.Bubble);

        AddHandler(DragDrop.DragOverEvent, OnDragOver, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        AddHandler(DragDrop.DropEvent, OnDrop, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        AddHandler(DragDrop.DragLeaveEvent, OnDragLeave, RoutingStrategies.Direct | RoutingStrategies.Bubble);

        // Focus the search box once the view has loaded.
        Loaded += (_, _) => SearchBox?.Focus();
    }

    /// <summary>
    /// Typed view of <see cref="StyledElement.DataContext"/>.
    /// </summary>
    private PublisherPickerViewModel? Vm => DataContext as PublisherPickerViewModel;

    /// <summary>
    /// Reads the pressed chip's <see cref="PublisherPickerItem"/> off the
    /// DataTemplate root's DataContext. Records a pending press (never an
    /// immediate drag) so a plain double-tap and a remove-button click stay
    /// exactly as they were.
    /// </summary>
    /// <remarks>
    /// Armed for a left press only.
    /// </remarks>
    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Reset on every press, including right and middle presses. Otherwise an earlier armed
        // press could start a drag from an unrelated move.
        _pendingItem = null;
        _pressArgs = null;

        if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            return;
        }

        var visual = e.Source as Avalonia.Visual;
        if (visual?.FindAncestorOfType<Button>(true) is not null)
        {
            return;
        }

        if (FindChip(visual)?.DataContext is not PublisherPickerItem item)
        {
            return;
        }

        _pendingItem = item;
        _pressPoint = e.GetPosition(this);
        _pressArgs = e;
    }

    /// <summary>
    /// Promotes a pending press to a native <see cref="DragDrop.DoDragDropAsync(PointerEventArgs, IDataTransfer, DragDropEffects)"/>
    /// once the pointer has travelled past <see cref="DragThreshold"/>.
    /// Clears itself up when the button is already up or the native drag
    /// returns. The drag carries a private text marker.
    /// </summary>
    private async void OnPointerMoved(object? sender, PointerEventArgs e)
    {
        if (_pendingItem is not { } candidate || _pressArgs is not { } press)
        {
            return;
        }

        // The button came up without a release reaching this view, so the press is dropped rather
        // than turned into a drag.
        if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            _pendingItem = null;
            _pressArgs = null;
            return;
        }

        var current = e.GetPosition(this);
        // The threshold is checked per axis, not as a distance. A move of 3 in X and 3 in Y (about
        // 4.24 diagonally) still stays a press, and a move of 4 on either axis starts the drag.
        if (Math.Abs(current.X - _pressPoint.X) < DragThreshold &&
            Math.Abs(current.Y - _pressPoint.Y) < DragThreshold)
        {
            return;
        }

        // Clear the pending press before awaiting. More PointerMoved events arrive while the
        // native drag runs and re-enter this async void handler, and they must not start a second
        // drag.
        _pendingItem = null;
        _pressArgs = null;

        // The drag and drop handlers recognise this view's own drag by this field, not by the text
        // payload. A drag arriving from elsewhere finds it null and is refused.
        _draggedItem = candidate;
        var data = new DataTransfer();
        data.Add(DataTransferItem.CreateText("cdm-publisher"));

        try
        {
            await DragDrop.DoDragDropAsync(press, data, DragDropEffects.Move);
        }
        finally
        {
            // The finally block runs on a drop, a cancel or a throw, so no stale item or leftover
            // highlight outlives the drag.
            _draggedItem = null;
            ClearOver();
        }
    }

    /// <summary>
    /// Drops the pending press when the button comes up without a drag.
    /// </summary>
    private void OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        _pendingItem = null;
        _pressArgs = null;
    }

    /// <summary>
    /// Double-click toggle: a chip in the left pane moves to the right, a chip
    /// in the right pane moves back to the left. A double-tap anywhere inside a
    /// chip's remove button is ignored via the <c>FindAncestorOfType&lt;Button&gt;</c>
    /// guard.
    /// </summary>
    private void OnDoubleTapped(object? sender, TappedEventArgs e)
    {
        if (Vm is not { } vm)
        {
            return;
        }

        var visual = e.Source as Avalonia.Visual;
        if (visual?.FindAncestorOfType<Button>(true) is not null)
        {
            return;
        }

        var item = FindChip(visual)?.DataContext as PublisherPickerItem;
        if (item is null)
        {
            return;
        }

        // Direction is decided only by membership in Selected. Any chip not in Selected is treated
        // as available.
        if (vm.Selected.Contains(item))
        {
            vm.MoveToAvailable(item);
        }
        else
        {
            vm.MoveToSelected(item);
        }
    }

    /// <summary>
    /// <see cref="DragDrop.DragOverEvent"/> fires repeatedly while the chip is
    /// over a drop zone; tag the zone under the pointer as the target, or clear
    /// the tag if the pointer is over neither pane.
    /// </summary>
    private void OnDragOver(object? sender, DragEventArgs e)
    {
        var zone = FindZone(e.Source as Avalonia.Visual);
        if (zone is null || _draggedItem is null)
        {
            // Refuse the drop when the pointer is outside both panes or the drag did not start
            // here, and untag any zone that was highlighted.
            e.DragEffects = DragDropEffects.None;
            ClearOver();
            return;
        }

        e.DragEffects = DragDropEffects.Move;
        SetOver(zone);
    }

    /// <summary>
    /// Clears the highlight unless the leave was raised by an element whose
    /// nearest <see cref="Border"/> ancestor is the tagged zone itself.
    /// </summary>
    private void OnDragLeave(object? sender, DragEventArgs e)
    {
        // DragLeave is raised as the pointer crosses child elements inside a pane. Any clear here
        // is re-applied by the next DragOver, which keeps firing while the pointer is over a zone.
        if (_overZone is not null &&
            e.Source is Avalonia.Visual visual &&
            visual.FindAncestorOfType<Border>(true) == _overZone)
        {
            return;
        }

        ClearOver();
    }

    /// <summary>
    /// Routes the drop to whichever zone's <c>Tag</c> was under the pointer —
    /// "selected" → join the right pane, "available" → rejoin the left.
    /// </summary>
    private void OnDrop(object? sender, DragEventArgs e)
    {
        // Untag first so the highlight goes even when the drop is ignored below.
        ClearOver();

        if (Vm is not { } vm || _draggedItem is not { } item)
        {
            return;
        }

        var zone = FindZone(e.Source as Avalonia.Visual);
        // A drop landing outside both zones, or on a zone with another Tag, moves nothing.
        switch (zone?.Tag as string)
        {
            case "selected":
                vm.MoveToSelected(item);
                break;
            case "available":
                vm.MoveToAvailable(item);
                break;
        }
    }

    /// <summary>
    /// The remove-from-selected button's click handler. The button carries the
    /// <see cref="PublisherPickerItem"/> as its own DataContext.
    /// </summary>
    private void OnRemoveSelectedClick(object? sender, RoutedEventArgs e)
    {
        // The button sits inside the selected-row template, so its DataContext is that row's item.
        if (Vm is not null && (sender as Button)?.DataContext is PublisherPickerItem item)
        {
            Vm.MoveToAvailable(item);
        }
    }

    /// <summary>Walks up to the nearest <see cref="Border"/> carrying the <c>pp-chip</c> class — the DataTemplate root both panes' chips share.</summary>
    private static Border? FindChip(Avalonia.Visual? v)
    {
        while (v is not null)
        {
            if (v is Border { Classes: var classes } && classes.Contains("pp-chip"))
            {
                return (Border)v;
            }

            v = v.GetVisualParent();
        }

        return null;
    }

    /// <summary>Walks up to the nearest <see cref="Border"/> carrying the <c>pp-dropzone</c> class — the XAML's marker for which pane a drop landed in.</summary>
    private static Border? FindZone(Avalonia.Visual? v)
    {
        while (v is not null)
        {
            if (v is Border { Classes: var classes } && classes.Contains("pp-dropzone"))
            {
                return (Border)v;
            }

            v = v.GetVisualParent();
        }

        return null;
    }

    private void SetOver(Border zone)
    {
        // DragOver fires repeatedly over the same zone, so this avoids re-adding the class each
        // time.
        if (ReferenceEquals(_overZone, zone))
        {
            return;
        }

        // At most one zone carries the "over" class at a time.
        ClearOver();
        _overZone = zone;
        zone.Classes.Add("over");
    }

    private void ClearOver()
    {
        _overZone?.Classes.Remove("over");
        _overZone = null;
    }
}
