/*
 * Shows the monthly report export wizard as a modal overlay inside the anchor's window, or as an
 * owned dialog window when no overlay layer can be attached. No reset or initialize call is made
 * on the view model on either path, so it opens in the state the caller left it. In the overlay
 * path, export completion, a retry request, a scrim click or Escape completes a shared
 * TaskCompletionSource. The overlay is then removed and the host restored.
 */
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using CongregationDirectoryManager.Desktop.Services;
using Avalonia.Threading;
using MonthlyReportExportWizardViewModel = CongregationDirectoryManager.Desktop.Shell.ViewModels.MonthlyReportExportWizardViewModel;
using MonthlyReportExportWizardView      = CongregationDirectoryManager.Desktop.Shell.Views.MonthlyReportExportWizardView;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>Hosts the monthly report PDF export wizard inside the shell window as a
/// rendering-overlay modal, mirroring <see cref="ExportWizardOverlayHelper"/>.</summary>
public static class MonthlyReportExportWizardOverlayHelper
{
    public static async Task ShowInWindowAsync(
        MonthlyReportExportWizardViewModel vm,
        Control? anchor)
    {
        // RunContinuationsAsynchronously prevents the teardown after the await from running inside
        // the event handler that completes the task.
        var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        var view = new MonthlyReportExportWizardView();

        var layer = RenderingLayerHelper.AttachModalOverlay(anchor, out var editedAncestor, out var previousRenderer, out var originalRoot);
        if (layer is null)
        {
            // The owned-window path ignores the completion callback it is given.
            await WizardDialogHost.LaunchOwnedAsync(vm, view, _ => { });
            return;
        }

        var scrim = SheetOverlayChrome.CreatePageScrim(SheetOverlayChrome.ModalScrimOpacity);

        WizardDialogHost.WireWizard(vm, view);
        // A retry request closes the overlay with false, as a cancel would.
        vm.RequestRetry = () => tcs.TrySetResult(false);
        view.DataContext = vm;

        layer.Children.Add(scrim);
        layer.Children.Add(view);

        void CloseWizard()
        {
            layer.Children.Remove(scrim);
            layer.Children.Remove(view);
            // Cancel runs on every close, including after a finished export.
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

        // Whichever of export, retry, click or Escape completes first decides the result; later
        // calls do nothing.
        vm.ExportCompleted += (_, _) => tcs.TrySetResult(true);

        void AlignWithHost(Rect bounds)
        {
            scrim.Width = bounds.Width;
            scrim.Height = bounds.Height;
        }

        // On failure only a debug line is written; the scrim keeps its default size.
        if (!RenderingLayerHelper.BindToWindowBounds(layer, AlignWithHost))
            System.Diagnostics.Debug.WriteLine("MonthlyReportExportWizardOverlayHelper: could not bind overlay size to host bounds; scrim/panel may not fill the window.");

        scrim.PointerPressed += (_, e) =>
        {
            if (!ReferenceEquals(e.Source, scrim)) return;
            // While export cancelling is blocked, clicks on the scrim are ignored.
            if (vm.IsExportCancelBlocked) return;
            vm.CancelCommand.Execute(null);
            tcs.TrySetResult(false);
        };

        scrim.KeyDown += (_, e) =>
        {
            if (e.Key == Key.Escape && !vm.IsExportCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
                e.Handled = true;
            }
        };

        // The view takes focus before the wait, and teardown follows only once the task completes.
        view.Focus();
        await tcs.Task;
        CloseWizard();
    }
}
