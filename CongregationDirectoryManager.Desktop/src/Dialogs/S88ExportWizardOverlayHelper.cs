using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Reactive;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using CongregationDirectoryManager.Desktop.Wizard;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// Full-window overlay that hosts the <see cref="BackupWizard"/> control to replace
/// the S-88 export section while the export is active.
/// </summary>
public static class S88ExportWizardOverlayHelper
{
    /// <summary>
    /// Builds and installs the S-88 export wizard overlay on the given window.
    /// Returns a task that completes when the overlay is dismissed or cancelled.
    /// </summary>
    public static Task ShowAsync(
        Window window,
        S88ExportWizardViewModel vm)
    {
        // Completes false when dismissed or cancelled from the overlay, and true only when the
        // view model raises Cancelled itself.
        var tcs = new TaskCompletionSource<bool>();

        var txTitle = new TextBlock
        {
            Classes = { "dialog-title" },
            Text = vm.Title
        };

        var header = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 12,
            VerticalAlignment = VerticalAlignment.Top
        };
        header.Children.Add(txTitle);
        header.Children.Add(new AttentionIndicator { VerticalAlignment = VerticalAlignment.Top });

        var wizard = new BackupWizard
        {
            MinHeight = 240,
            DataContext = vm
        };

        var wrap = new Border
        {
            Classes = { "dialog-surface", "sheet-dialog" },
            DataContext = vm,
            Child = BackupWizardLayout.BuildHostSheetContent(header, wizard)
        };

        var scrim = new Border
        {
            Classes = { "modal-overlay" },
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
            Child = wrap
        };

        vm.Dismissed += () => tcs.TrySetResult(false);
        // Whichever of Dismissed, Cancelled or a scrim cancel comes first decides the result;
        // later TrySetResult calls are ignored.
        vm.Cancelled += (_, _) => tcs.TrySetResult(true);

        scrim.PointerPressed += (_, e) =>
        {
            // Only a press on the bare scrim counts; clicks inside the sheet have another source.
            if (ReferenceEquals(e.Source, scrim) && !vm.IsExportCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
            }
        };

        scrim.KeyDown += (_, e) =>
        {
            // While export cancelling is blocked Escape stays unhandled and passes on to other
            // handlers.
            if (e.Key == Key.Escape && !vm.IsExportCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
                e.Handled = true;
            }
        };

        var layer = OverlayLayer.GetOverlayLayer(window);
        layer?.Children.Add(scrim);

        // Keeps the left/top aligned scrim as large as the window after each resize.
        window.GetObservable(Visual.BoundsProperty).Subscribe(new AnonymousObserver<Rect>(bounds =>
        {
            scrim.Width = bounds.Width;
            scrim.Height = bounds.Height;
        }));
        // Gives the scrim keyboard focus so the Escape handler fires.
        _ = scrim.Focus();

        // The overlay comes down once the wizard is dismissed or cancelled.
        return tcs.Task.ContinueWith(_ => layer?.Children.Remove(scrim), TaskScheduler.FromCurrentSynchronizationContext());
    }
}
