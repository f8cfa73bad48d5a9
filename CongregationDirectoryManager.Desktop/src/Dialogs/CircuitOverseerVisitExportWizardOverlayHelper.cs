/*
 * Shows the circuit overseer visit export wizard as a modal overlay over the anchor's window, or
 * as an owned dialog window when no overlay layer can be attached. One TaskCompletionSource
 * gathers every way the overlay can end: export completion, a retry request, a scrim click or
 * Escape. Once it completes, the method removes the overlay and restores the host. Each path uses
 * TrySetResult, so the first one wins, and the bool it carries is never read.
 */
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using CongregationDirectoryManager.Desktop.Services;
using Avalonia.Threading;
using CircuitOverseerVisitExportWizardViewModel = CongregationDirectoryManager.Desktop.Shell.ViewModels.CircuitOverseerVisitExportWizardViewModel;
using CircuitOverseerVisitExportWizardView = CongregationDirectoryManager.Desktop.Shell.Views.CircuitOverseerVisitExportWizardView;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>Hosts the circuit overseer visit PDF export wizard in an in-window modal overlay.</summary>
public static class CircuitOverseerVisitExportWizardOverlayHelper
{
    public static async Task ShowInWindowAsync(
        CircuitOverseerVisitExportWizardViewModel vm,
        Control? anchor)
    {
        // RunContinuationsAsynchronously keeps CloseWizard, which runs after the await, from
        // running inline inside the event handler that completes the task.
        var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        var view = new CircuitOverseerVisitExportWizardView();

        var layer = RenderingLayerHelper.AttachModalOverlay(anchor, out var editedAncestor, out var previousRenderer, out var originalRoot);
        if (layer is null)
        {
            vm.Reset();
            // The owned-window path resets the options before launching, and its completion
            // callback does nothing.
            await WizardDialogHost.LaunchOwnedAsync(vm, view, _ => { });
            return;
        }

        var scrim = SheetOverlayChrome.CreatePageScrim(SheetOverlayChrome.ModalScrimOpacity);

        WizardDialogHost.WireWizard(vm, view);
        // Every opening starts from the default options.
        vm.Reset();
        // A retry request ends the overlay the same way a cancel does, by completing with false.
        vm.RequestRetry = () => tcs.TrySetResult(false);
        view.DataContext = vm;

        // The scrim is added first so the view, added after it, is drawn above it.
        layer.Children.Add(scrim);
        layer.Children.Add(view);

        void CloseWizard()
        {
            layer.Children.Remove(scrim);
            layer.Children.Remove(view);
            // Cancel runs on every close, including after a completed export.
            vm.Cancel();
            if (editedAncestor is not null)
                RenderingLayerHelper.RestoreRenderer(editedAncestor, previousRenderer);
            else if (layer.Parent is Control wrapperControl)
                WizardCloseOverlayHelper.UnmountSplitLayer(wrapperControl, originalRoot);
        }

        vm.ExportCompleted += (_, _) => tcs.TrySetResult(true);

        void AlignWithHost(Rect bounds)
        {
            scrim.Width = bounds.Width;
            scrim.Height = bounds.Height;
        }

        // If binding fails, only a debug message is written and the overlay is still shown at
        // whatever size it gets.
        if (!RenderingLayerHelper.BindToWindowBounds(layer, AlignWithHost))
            System.Diagnostics.Debug.WriteLine("CircuitOverseerVisitExportWizardOverlayHelper: could not bind overlay size to host bounds; scrim/panel may not fill the window.");

        scrim.PointerPressed += (_, e) =>
        {
            // Only presses whose source is the scrim itself count, and none while the view model
            // blocks cancelling.
            if (ReferenceEquals(e.Source, scrim) && !vm.IsExportCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
            }
        };

        scrim.KeyDown += (_, e) =>
        {
            if (e.Key == Key.Escape && !vm.IsExportCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
                // Marking the key handled stops Escape from routing further once it has closed the
                // wizard.
                e.Handled = true;
            }
        };

        view.Focus();
        await tcs.Task;
        CloseWizard();
    }
}
