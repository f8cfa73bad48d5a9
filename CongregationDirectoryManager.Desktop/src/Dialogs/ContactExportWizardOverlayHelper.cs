/*
 * Shows the contact export wizard for a given export mode as a modal overlay inside the anchor's
 * window, or as an owned dialog window when no overlay layer can be attached. Both paths call
 * Initialize with the mode before the wizard appears. In the overlay path, export completion, a
 * retry request, a scrim click and Escape all complete one shared TaskCompletionSource. After that
 * the scrim and view are removed, the view model is cancelled, and the host is put back. That
 * happens either by restoring the edited ancestor's renderer or by unmounting the wrapper layer
 * with the saved original root.
 */
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using CongregationDirectoryManager.Desktop.Services;
using Avalonia.Threading;
using ContactExportWizardViewModel = CongregationDirectoryManager.Desktop.Shell.ViewModels.ContactExportWizardViewModel;
using ContactExportWizardView      = CongregationDirectoryManager.Desktop.Shell.Views.ContactExportWizardView;
using ExportMode                   = CongregationDirectoryManager.Desktop.Shell.ViewModels.ExportMode;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// Hosts the contact export wizard inside the shell window as a rendering-overlay modal.
/// </summary>
public static class ContactExportWizardOverlayHelper
{
    /// <summary>
    /// Mounts the contact export wizard into the rendering overlay and awaits completion.
    /// </summary>
    public static async Task ShowInWindowAsync(
        ContactExportWizardViewModel vm,
        ExportMode mode,
        Control? anchor)
    {
        // With RunContinuationsAsynchronously, TrySetResult called from a pointer or key handler
        // does not run CloseWizard inside that handler.
        var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        var view = new ContactExportWizardView();

        var layer = RenderingLayerHelper.AttachModalOverlay(anchor, out var editedAncestor, out var previousRenderer, out var originalRoot);
        if (layer is null)
        {
            // Without an overlay layer the wizard is shown as an owned window; the mode is
            // still prepared here before it opens.
            vm.Initialize(mode);
            await WizardDialogHost.LaunchOwnedAsync(vm, view, _ => { });
            return;
        }

        var scrim = SheetOverlayChrome.CreatePageScrim(SheetOverlayChrome.ModalScrimOpacity);

        // The wizard is wired to its view before Initialize applies the mode.
        WizardDialogHost.WireWizard(vm, view);
        vm.Initialize(mode);
        // A retry request closes the overlay with false, the same as a cancel.
        vm.RequestRetry = () => tcs.TrySetResult(false);
        view.DataContext = vm;

        layer.Children.Add(scrim);
        layer.Children.Add(view);

        void CloseWizard()
        {
            layer.Children.Remove(scrim);
            layer.Children.Remove(view);
            // Cancel is called on every close, even after ExportCompleted has fired.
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

        // TrySetResult makes later completions harmless; if export completes after a cancel, the
        // first result stands.
        vm.ExportCompleted += (_, _) => tcs.TrySetResult(true);

        void AlignWithHost(Rect bounds)
        {
            scrim.Width = bounds.Width;
            scrim.Height = bounds.Height;
        }

        // A false return only produces a debug message, and the overlay stays open at its own
        // size.
        if (!RenderingLayerHelper.BindToWindowBounds(layer, AlignWithHost))
            System.Diagnostics.Debug.WriteLine("ContactExportWizardOverlayHelper: could not bind overlay size to host bounds; scrim/panel may not fill the window.");

        scrim.PointerPressed += (_, e) =>
        {
            if (!ReferenceEquals(e.Source, scrim)) return;
            // While cancelling is blocked, a scrim click is ignored entirely.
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

        // Focus goes to the view before the method waits for a result.
        view.Focus();
        await tcs.Task;
        CloseWizard();
    }
}
