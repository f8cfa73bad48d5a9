/*
 * Shows the export wizard view inside the owner window's root panel, on top of a scrim, and waits
 * for a bool result. The result is true when the view model raises WizardCloseRequested, and false
 * on the view's cancel callback, a scrim click or Escape. If the window content is not a Panel, it
 * returns false at once and shows nothing. The key handler and the bounds subscription last as
 * long as the overlay, and the finally block removes them together with the layer.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Reactive;
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using CongregationDirectoryManager.Desktop.Shell.Views;
using CongregationDirectoryManager.Desktop.Theming;
using static CongregationDirectoryManager.Desktop.Dialogs.DialogFormParts;

namespace CongregationDirectoryManager.Desktop.Dialogs;

public static class OutsidersExportWizardOverlayHelper
{
    /// <summary>
    ///     Shows the Outsiders export wizard as a modal overlay over the owner window.
    ///     Returns true when the wizard closes itself, false when it is cancelled.
    /// </summary>
    public static async Task<bool> ShowOverlayAsync(Window owner, OutsidersExportWizardViewModel vm)
    {
        if (owner.Content is not Panel host)
        {
            return false;
        }

        // Reset is called on every showing, before the wizard view is bound to vm.
        vm.Reset();
        var tcs = new TaskCompletionSource<bool>();
        var scrim = new Border
        {
            Background = ThemeResources.Brush("ScrimBrush"),
            Cursor = new Cursor(StandardCursorType.Hand)
        };
        vm.WizardCloseRequested += (_, _) => tcs.TrySetResult(true);
        var surface = new OutsidersExportWizardView
        {
            DataContext = vm,
            VerticalAlignment = VerticalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        var pickerRoot = new Grid { IsHitTestVisible = false };
        var overlay = new Grid
        {
            IsHitTestVisible = true
        };
        overlay.Children.Add(scrim);
        overlay.Children.Add(surface);

        var shell = new Grid();
        shell.Children.Add(overlay);
        shell.Children.Add(pickerRoot);

        Action close = () => tcs.TrySetResult(false);
        surface.SetCancelCallback(close);
        // A scrim click and Escape both check vm.IsCancelBlocked and run CancelCommand before
        // completing with false, while the close action handed to the view only completes the
        // task.
        scrim.PointerPressed += (_, e) =>
        {
            if (e.Source == scrim && !vm.IsCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
            }
        };

        void OnKeyDown(object? _, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && !vm.IsCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
                e.Handled = true;
            }
        }

        // Sizes the scrim to the window's bounds so that it covers the whole window.
        void OnBoundsChanged(Rect bounds)
        {
            scrim.Width = bounds.Width;
            scrim.Height = bounds.Height;
        }

        owner.KeyDown += OnKeyDown;
        var boundsSubscription = owner.GetObservable(Visual.BoundsProperty).Subscribe(new AnonymousObserver<Rect>(OnBoundsChanged));
        // Over every cell of a window grid, not only its first one.
        Grid.SetRowSpan(shell, Math.Max(1, (host as Grid)?.RowDefinitions.Count ?? 1));
        Grid.SetColumnSpan(shell, Math.Max(1, (host as Grid)?.ColumnDefinitions.Count ?? 1));
        host.Children.Add(shell);
        surface.Focus();
        // Applies the current bounds right away, and the subscription above applies later bound
        // changes.
        OnBoundsChanged(owner.Bounds);
        try
        {
            // Every path uses TrySetResult, so the first trigger decides the result; the finally
            // block then detaches the key handler, disposes the bounds subscription and removes
            // the layer, however the task ended, so repeated showings do not stack handlers.
            return await tcs.Task;
        }
        finally
        {
            owner.KeyDown -= OnKeyDown;
            boundsSubscription.Dispose();
            host.Children.Remove(shell);
        }
    }
}
