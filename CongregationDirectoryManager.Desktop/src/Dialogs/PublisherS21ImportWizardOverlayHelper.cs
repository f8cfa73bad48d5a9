/*
 * Shows the S-21 import wizard as a modal over the host window and waits for it to close. If no
 * overlay layer can be attached, the wizard opens as an owned window instead. Otherwise a scrim
 * and the view go into the layer. One task source is completed by the view's cancel callback, the
 * view model's close request, a scrim click or Escape. Once it completes, the handler is detached
 * and the layer is torn down.
 */
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using CongregationDirectoryManager.Desktop.Services;
using PublisherS21ImportWizardViewModel = CongregationDirectoryManager.Desktop.Shell.ViewModels.PublisherS21ImportWizardViewModel;
using PublisherS21ImportWizardView = CongregationDirectoryManager.Desktop.Shell.Views.PublisherS21ImportWizardView;

namespace CongregationDirectoryManager.Desktop.Dialogs
{
    /// <summary>Hosts the S-21 import wizard for one publisher inside the shell window as a rendering-overlay modal.</summary>
    public static class PublisherS21ImportWizardOverlayHelper
    {
        /// <summary>
        /// Clears the wizard, mounts it over the window and returns after it has closed (its Close,
        /// a click on the scrim or Escape) and the host is restored; without an overlay layer it
        /// opens as an owned window.
        /// </summary>
        public static async Task ShowInWindowAsync(
            PublisherS21ImportWizardViewModel vm,
            Control? anchor)
        {
            // Continuations run asynchronously, so the teardown after the await never runs inline
            // inside the scrim or key handler that completes the task.
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var view = new PublisherS21ImportWizardView();
            vm.Reset();

            var layer = RenderingLayerHelper.AttachModalOverlay(anchor, out var editedAncestor, out var previousRenderer, out var originalRoot);
            if (layer is null)
            {
                // In the fallback the task source, scrim and close handlers are never wired up.
                await WizardDialogHost.LaunchOwnedAsync(vm, view, _ => { });
                return;
            }

            var scrim = SheetOverlayChrome.CreatePageScrim(SheetOverlayChrome.ModalScrimOpacity);

            WizardDialogHost.WireWizard(vm, view);
            view.SetCancelCallback(() => tcs.TrySetResult(false));
            view.DataContext = vm;

            layer.Children.Add(scrim);
            layer.Children.Add(view);

            void CloseWizard()
            {
                layer.Children.Remove(scrim);
                layer.Children.Remove(view);
                // Teardown follows whichever host change the attach step reported: a renderer swap
                // on an ancestor, or a wrapper around the original root.
                if (editedAncestor is not null)
                    RenderingLayerHelper.RestoreRenderer(editedAncestor, previousRenderer);
                else if (layer.Parent is Control wrapperControl)
                    WizardCloseOverlayHelper.UnmountSplitLayer(wrapperControl, originalRoot);
            }

            // This is a named local function so the exact delegate can be unsubscribed after the
            // wizard closes.
            void OnCloseRequested(object? sender, EventArgs e) => tcs.TrySetResult(true);
            vm.WizardCloseRequested += OnCloseRequested;

            void AlignWithHost(Rect bounds)
            {
                scrim.Width = bounds.Width;
                scrim.Height = bounds.Height;
            }

            // A failed bind is only logged and the wizard still opens.
            if (!RenderingLayerHelper.BindToWindowBounds(layer, AlignWithHost))
                System.Diagnostics.Debug.WriteLine("PublisherS21ImportWizardOverlayHelper: could not bind overlay size to host bounds; scrim/panel may not fill the window.");

            scrim.PointerPressed += (_, e) =>
            {
                // The source check means only presses on the scrim itself dismiss the wizard.
                if (ReferenceEquals(e.Source, scrim))
                    tcs.TrySetResult(false);
            };

            scrim.KeyDown += (_, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    tcs.TrySetResult(false);
                    e.Handled = true;
                }
            };

            view.Focus();
            await tcs.Task;
            // The handler is detached before teardown so a later close request on the reused view
            // model cannot reach this finished call.
            vm.WizardCloseRequested -= OnCloseRequested;
            CloseWizard();
        }
    }
}
