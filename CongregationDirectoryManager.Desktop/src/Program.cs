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
            // Segoe UI ships with Windows only; elsewhere the system's default font stays (naming a
            // missing default font stops the program at its first window).
            .With(OperatingSystem.IsWindows()
                ? new FontManagerOptions { DefaultFamilyName = UiFont.DefaultFamilyName }
                : new FontManagerOptions())
            .LogToTrace();
}
