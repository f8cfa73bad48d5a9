using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using CongregationDirectoryManager.Desktop.Services;
using Avalonia.Threading;
using ExportWizardViewModel = CongregationDirectoryManager.Desktop.Shell.ViewModels.ExportWizardViewModel;
using ExportWizardView      = CongregationDirectoryManager.Desktop.Shell.Views.ExportWizardView;
using ExportMode            = CongregationDirectoryManager.Desktop.Shell.ViewModels.ExportMode;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// Hosts the export wizard inside the shell window as a rendering-overlay modal.
/// Returns a <see cref="Task"/> that completes when the wizard closes (export or cancel).
/// </summary>
public static class ExportWizardOverlayHelper
{
    /// <summary>
    /// Mounts the export wizard into the rendering overlay and awaits completion.
    /// </summary>
    public static async Task ShowInWindowAsync(
        ExportWizardViewModel vm,
        ExportMode mode,
        Control? anchor)
    {
        var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        var view = new ExportWizardView();

        // Mount overlay layer first so we can resolve the window host for bounds.
        var layer = RenderingLayerHelper.AttachModalOverlay(anchor, out var editedAncestor, out var previousRenderer, out var originalRoot);
        if (layer is null)
        {
            vm.Initialize(mode);
            await WizardDialogHost.LaunchOwnedAsync(vm, view, _ => { });
            return;
        }

        // Modal scrim blocks interaction with page content below.
        var scrim = SheetOverlayChrome.CreatePageScrim(SheetOverlayChrome.ModalScrimOpacity);

        WizardDialogHost.WireWizard(vm, view);
        // Initialize(mode) runs after WireWizard and before DataContext so the view binds to the
        // chosen mode from the start.
        vm.Initialize(mode);
        vm.RequestRetry = () => tcs.TrySetResult(false);
        view.DataContext = vm;

        layer.Children.Add(scrim);
        layer.Children.Add(view);

        // Cleanup.
        void CloseWizard()
        {
            layer.Children.Remove(scrim);
            layer.Children.Remove(view);
            // Cancel runs even after a successful export, so it must be harmless when nothing is
            // in progress.
            vm.Cancel();
            if (editedAncestor is not null)
            {
                RenderingLayerHelper.RestoreRenderer(editedAncestor, previousRenderer);
            }
            else if (layer.Parent is Control wrapperControl)
            {
                // Content we wrapped lost its original parent on mount; restore it.
                WizardCloseOverlayHelper.UnmountSplitLayer(wrapperControl, originalRoot);
            }
        }

        // Success, retry and cancel all complete the same task; only the first result counts.
        vm.ExportCompleted += (_, _) => tcs.TrySetResult(true);

        // Size the scrim to window bounds.
        void AlignWithHost(Rect bounds)
        {
            scrim.Width = bounds.Width;
            scrim.Height = bounds.Height;
        }

        if (!RenderingLayerHelper.BindToWindowBounds(layer, AlignWithHost))
            System.Diagnostics.Debug.WriteLine("ExportWizardOverlayHelper: could not bind overlay size to host bounds; scrim/panel may not fill the window.");

        // Click-away only counts on the scrim itself, and is ignored while export cancel is
        // blocked.
        scrim.PointerPressed += (_, e) =>
        {
            if (!ReferenceEquals(e.Source, scrim)) return;
            if (vm.IsExportCancelBlocked) return;
            vm.CancelCommand.Execute(null);
            tcs.TrySetResult(false);
        };

        // Escape cancels only when allowed; Handled is set only then so other handlers still see a
        // blocked Escape.
        scrim.KeyDown += (_, e) =>
        {
            if (e.Key == Key.Escape && !vm.IsExportCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
                e.Handled = true;
            }
        };

        // The view takes focus so keyboard input goes to the wizard straight away.
        view.Focus();
        // Waiting here keeps the caller suspended until export completes, a retry is requested, or
        // the user cancels.
        await tcs.Task;
        CloseWizard();
    }
}
