using Avalonia;
using Avalonia.Media;

namespace CongregationDirectoryManager.Desktop.Theming;

/// <summary>Reads the application's resources (App.axaml) for the theme variant in use.</summary>
public static class ThemeResources
{
    /// <summary>The brush under <paramref name="key"/>; transparent when there is none.</summary>
    public static IBrush Brush(string key) =>
        Application.Current is { } app && app.TryGetResource(key, app.ActualThemeVariant, out var value) && value is IBrush brush
            ? brush
            : Brushes.Transparent;
}
