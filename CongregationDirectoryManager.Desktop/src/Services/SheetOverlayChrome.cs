using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace CongregationDirectoryManager.Desktop.Services;

/// <summary>The dimmed backdrop behind an in-window wizard sheet.</summary>
public static class SheetOverlayChrome
{
    public const double ModalScrimOpacity = 0.4;

    /// <summary>A full-size, focusable black backdrop of the given opacity, so it can take Escape.</summary>
    public static Border CreatePageScrim(double opacity) => new()
    {
        Background = new SolidColorBrush(Colors.Black, opacity),
        HorizontalAlignment = HorizontalAlignment.Stretch,
        VerticalAlignment = VerticalAlignment.Stretch,
        Focusable = true,
    };
}
