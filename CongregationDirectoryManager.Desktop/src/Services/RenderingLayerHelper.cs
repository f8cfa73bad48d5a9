using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media;

namespace CongregationDirectoryManager.Desktop.Services;

/// <summary>
/// Puts a layer over a window's content for in-window modal wizards: the window's content moves into
/// a wrapper grid with the new layer on top of it (see <see cref="WizardCloseOverlayHelper"/> for the
/// way back).
/// </summary>
public static class RenderingLayerHelper
{
    /// <summary>
    /// Returns the layer to add the scrim and the wizard to, or null when neither the anchor nor the
    /// application has a window with content. <paramref name="originalRoot"/> is the content that was
    /// moved into the wrapper. No ancestor is edited in place, so <paramref name="editedAncestor"/> and
    /// <paramref name="previousRenderer"/> come back null.
    /// </summary>
    public static Panel? AttachModalOverlay(
        Control? anchor,
        out Control? editedAncestor,
        out ITransform? previousRenderer,
        out Control? originalRoot)
    {
        editedAncestor = null;
        previousRenderer = null;
        originalRoot = null;

        var window = (anchor is null ? null : TopLevel.GetTopLevel(anchor) as Window)
            ?? (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (window?.Content is not Control content)
        {
            return null;
        }

        // The content leaves the window before it joins the wrapper: a control has one parent.
        originalRoot = content;
        var wrapper = new Grid();
        window.Content = wrapper;
        wrapper.Children.Add(content);
        var layer = new Grid();
        wrapper.Children.Add(layer);
        return layer;
    }

    /// <summary>Gives back the render transform an ancestor had before an overlay changed it.</summary>
    public static void RestoreRenderer(Control editedAncestor, ITransform? previousRenderer) =>
        editedAncestor.RenderTransform = previousRenderer;

    /// <summary>
    /// Calls <paramref name="align"/> with the layer's window bounds now and after every resize;
    /// false when the layer is in no window.
    /// </summary>
    public static bool BindToWindowBounds(Control layer, Action<Rect> align)
    {
        if (TopLevel.GetTopLevel(layer) is not { } topLevel)
        {
            return false;
        }

        align(topLevel.Bounds);
        topLevel.GetObservable(Visual.BoundsProperty).Subscribe(new Avalonia.Reactive.AnonymousObserver<Rect>(align));
        return true;
    }
}
