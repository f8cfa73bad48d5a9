/*
 * Shows the import wizard as a modal overlay inside the anchor's window, or as an owned dialog
 * window when no overlay layer can be attached. The overlay path wires the wizard, sets a retry
 * hook and initializes the view model. It then adds a scrim and the view, sizes them to the host,
 * and waits on a shared TaskCompletionSource. Import completion, retry, a scrim click or Escape
 * completes that task, after which the overlay is removed and the host restored.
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

/// <summary>Hosts the import wizard inside the shell window as a rendering-overlay modal.</summary>
public static class ImportWizardOverlayHelper
{
    public static async Task ShowInWindowAsync(
        ImportWizardViewModel vm,
        Control? anchor)
    {
        // RunContinuationsAsynchronously keeps CloseWizard from running inline within the handler
        // that completes the task.
        var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        var view = new ImportWizardView();

        var layer = RenderingLayerHelper.AttachModalOverlay(anchor, out var editedAncestor, out var previousRenderer, out var originalRoot);
        // When no overlay layer can be attached, the wizard opens as an owned window, prepared
        // the same way.
        if (layer is null)
        {
            vm.Initialize();
            await WizardDialogHost.LaunchOwnedAsync(vm, view, _ => { });
            return;
        }

        var scrim = SheetOverlayChrome.CreatePageScrim(SheetOverlayChrome.ModalScrimOpacity);

        WizardDialogHost.WireWizard(vm, view);
        // The retry hook is set before Initialize here, and it closes the overlay with false like
        // a cancel.
        vm.RequestRetry = () => tcs.TrySetResult(false);
        vm.Initialize();
        view.DataContext = vm;

        layer.Children.Add(scrim);
        layer.Children.Add(view);

        void CloseWizard()
        {
            layer.Children.Remove(scrim);
            layer.Children.Remove(view);
            // Cancel is called on every close, including after ImportCompleted fired.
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

        // Only the first completion counts; later TrySetResult calls are no-ops.
        vm.ImportCompleted += (_, _) => tcs.TrySetResult(true);

        // The view takes 70% of the host width and the larger of half the height or 460. A
        // 1000×700 host gives a 700×460 view, and a 1000×1200 host gives 700×600.
        void AlignWithHost(Rect bounds)
        {
            scrim.Width = bounds.Width;
            scrim.Height = bounds.Height;
            view.Width = bounds.Width * 0.7;
            view.Height = Math.Max(bounds.Height * 0.5, 460);
        }

        if (!RenderingLayerHelper.BindToWindowBounds(layer, AlignWithHost))
            System.Diagnostics.Debug.WriteLine("ImportWizardOverlayHelper: could not bind overlay size to host bounds; scrim/panel may not fill the window.");

        scrim.PointerPressed += (_, e) =>
        {
            if (!ReferenceEquals(e.Source, scrim)) return;
            // No cancel by click while IsImportCancelBlocked is set; Escape follows the same rule.
            if (vm.IsImportCancelBlocked) return;
            vm.CancelCommand.Execute(null);
            tcs.TrySetResult(false);
        };

        scrim.KeyDown += (_, e) =>
        {
            if (e.Key == Key.Escape && !vm.IsImportCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
                e.Handled = true;
            }
        };

        view.Focus();
        await tcs.Task;
        CloseWizard();
    }
}
