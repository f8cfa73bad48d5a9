/*
 * Runs the same overlay flow for the import wizard. The wizard view and a scrim share one grid
 * that is added to the owner's root panel, and the method waits for true on WizardCloseRequested
 * or false on cancel. Unlike the export helper, a scrim click or Escape here completes with false
 * directly, without checking the view model or running a cancel command.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Reactive;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using CongregationDirectoryManager.Desktop.Shell.Views;
using CongregationDirectoryManager.Desktop.Theming;

namespace CongregationDirectoryManager.Desktop.Dialogs;

public static class OutsidersImportWizardOverlayHelper
{
    /// <summary>
    ///     Shows the Outsiders import wizard as a modal overlay over the owner window.
    ///     Returns true when the wizard closes itself, false when it is cancelled.
    /// </summary>
    public static async Task<bool> ShowOverlayAsync(Window owner, OutsidersImportWizardViewModel vm)
    {
        // A window whose content is not a Panel has nowhere to host the overlay, so the call
        // returns false before Reset is called.
        if (owner.Content is not Panel host)
        {
            return false;
        }

        vm.Reset();
        var tcs = new TaskCompletionSource<bool>();
        var scrim = new Border
        {
            Background = ThemeResources.Brush("ScrimBrush"),
            Cursor = new Cursor(StandardCursorType.Hand)
        };
        // Subscribed before the view's own handler, so a self-close by the wizard yields true.
        vm.WizardCloseRequested += (_, _) => tcs.TrySetResult(true);
        var surface = new OutsidersImportWizardView
        {
            DataContext = vm,
            VerticalAlignment = VerticalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        var overlay = new Grid
        {
            IsHitTestVisible = true
        };
        overlay.Children.Add(scrim);
        overlay.Children.Add(surface);

        Action close = () => tcs.TrySetResult(false);
        surface.SetCancelCallback(close);
        scrim.PointerPressed += (_, e) =>
        {
            // Only presses whose source is the scrim itself complete the dialog.
            if (e.Source == scrim)
            {
                tcs.TrySetResult(false);
            }
        };
        void OnKeyDown(object? _, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                tcs.TrySetResult(false);
                // Marking Escape as handled stops it from reaching the window's other handlers
                // that skip handled events.
                e.Handled = true;
            }
        }

        void OnBoundsChanged(Rect bounds)
        {
            scrim.Width = bounds.Width;
            scrim.Height = bounds.Height;
        }

        owner.KeyDown += OnKeyDown;
        var boundsSubscription = owner.GetObservable(Visual.BoundsProperty).Subscribe(new AnonymousObserver<Rect>(OnBoundsChanged));
        // Over every cell of a window grid, not only its first one.
        Grid.SetRowSpan(overlay, Math.Max(1, (host as Grid)?.RowDefinitions.Count ?? 1));
        Grid.SetColumnSpan(overlay, Math.Max(1, (host as Grid)?.ColumnDefinitions.Count ?? 1));
        // Added as the last child, so with an equal ZIndex it draws above the window's other
        // content.
        host.Children.Add(overlay);
        surface.Focus();
        OnBoundsChanged(owner.Bounds);
        try
        {
            // The finally block detaches the key handler, disposes the bounds subscription and
            // removes the overlay however the task completed, so repeated showings do not leave
            // handlers behind.
            return await tcs.Task;
        }
        finally
        {
            owner.KeyDown -= OnKeyDown;
            boundsSubscription.Dispose();
            host.Children.Remove(overlay);
        }
    }
}
