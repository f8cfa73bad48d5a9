/*
 * Shows the contact import wizard as a modal overlay inside the anchor's window, or as an owned
 * dialog window when no overlay layer can be attached. The overlay path adds a scrim and the view
 * to the layer and sizes both to the host bounds. A shared TaskCompletionSource is completed by
 * import completion, a retry request, a scrim click or Escape. The method then tears the overlay
 * down and restores the host.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using CongregationDirectoryManager.Desktop.Services;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using CongregationDirectoryManager.Desktop.Shell.Views;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>Hosts the contact import wizard inside the shell window as a rendering-overlay modal.</summary>
public static class ContactImportWizardOverlayHelper
{
    public static async Task ShowInWindowAsync(
        ContactImportWizardViewModel vm,
        Control? anchor)
    {
        // RunContinuationsAsynchronously stops the teardown after the await from running inside
        // the event handler that completes the task.
        var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        var view = new ContactImportWizardView();

        // A null layer means no overlay host exists for the anchor; the wizard then opens as an
        // owned window, prepared the same way.
        var layer = RenderingLayerHelper.AttachModalOverlay(anchor, out var editedAncestor, out var previousRenderer, out var originalRoot);
        if (layer is null)
        {
            vm.Initialize();
            await WizardDialogHost.LaunchOwnedAsync(vm, view, _ => { });
            return;
        }

        var scrim = SheetOverlayChrome.CreatePageScrim(SheetOverlayChrome.ModalScrimOpacity);

        WizardDialogHost.WireWizard(vm, view);
        vm.Initialize();
        // A retry request closes the overlay with false, as a cancel would.
        vm.RequestRetry = () => tcs.TrySetResult(false);
        view.DataContext = vm;

        layer.Children.Add(scrim);
        layer.Children.Add(view);

        void CloseWizard()
        {
            layer.Children.Remove(scrim);
            layer.Children.Remove(view);
            // Cancel runs on every close, including after ImportCompleted.
            vm.Cancel();
            if (editedAncestor is not null)
            {
                RenderingLayerHelper.RestoreRenderer(editedAncestor, previousRenderer);
            }
            else if (layer.Parent is Control wrapperControl)
            {
                WizardCloseOverlayHelper.UnmountSplitLayer(wrapperControl, originalRoot);
            }
        }

        vm.ImportCompleted += (_, _) => tcs.TrySetResult(true);

        // The view takes 70% of the host width and half its height, but never less than 460 high.
        // For example, 1200×800 gives 840×460, and 1200×1000 gives 840×500.
        void AlignWithHost(Rect bounds)
        {
            scrim.Width = bounds.Width;
            scrim.Height = bounds.Height;
            view.Width = bounds.Width * 0.7;
            view.Height = Math.Max(bounds.Height * 0.5, 460);
        }

        if (!RenderingLayerHelper.BindToWindowBounds(layer, AlignWithHost))
            System.Diagnostics.Debug.WriteLine("ContactImportWizardOverlayHelper: could not bind overlay size to host bounds; scrim/panel may not fill the window.");

        scrim.PointerPressed += (_, e) =>
        {
            if (!ReferenceEquals(e.Source, scrim)) return;
            // IsCancelBlocked suppresses cancel by click here and by Escape below.
            if (vm.IsCancelBlocked) return;
            vm.CancelCommand.Execute(null);
            tcs.TrySetResult(false);
        };

        scrim.KeyDown += (_, e) =>
        {
            if (e.Key == Key.Escape && !vm.IsCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
                e.Handled = true;
            }
        };

        // The view is focused before the wait, and CloseWizard runs only after the task has
        // completed.
        view.Focus();
        await tcs.Task;
        CloseWizard();
    }
}
