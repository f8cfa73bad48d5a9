/*
 * Gives a window back its original content after an overlay. The original root leaves the wrapper
 * panel and becomes the window's content again. Nothing happens unless the wrapper is a panel
 * inside a window.
 */
using Avalonia.Controls;

namespace CongregationDirectoryManager.Desktop.Services;

/// <summary>Undoes <see cref="RenderingLayerHelper.AttachModalOverlay"/>: the window gets its content back.</summary>
public static class WizardCloseOverlayHelper
{
    public static void UnmountSplitLayer(Control wrapper, Control? originalRoot)
    {
        if (wrapper is not Panel panel || originalRoot is null || TopLevel.GetTopLevel(wrapper) is not Window window)
        {
            return;
        }

        // Removed first because a control can have only one parent.
        panel.Children.Remove(originalRoot);
        window.Content = originalRoot;
    }
}
