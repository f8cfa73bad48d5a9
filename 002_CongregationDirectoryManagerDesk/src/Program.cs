using Avalonia;
using Avalonia.Media;
using CongregationDirectoryManager.Desktop.Composition;
using Velopack;

namespace CongregationDirectoryManager.Desktop;

internal static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // Velopack's install/update hooks run first and may end the process; a copy it didn't
        // install goes straight on.
        VelopackApp.Build().Run();
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .With(new FontManagerOptions
            {
                DefaultFamilyName = UiFont.DefaultFamilyName,
                // Where Segoe UI isn't installed (outside Windows) text falls back to these.
                FontFallbacks = [new FontFallback { FontFamily = new FontFamily("DejaVu Sans") }],
            })
            .LogToTrace();
}
