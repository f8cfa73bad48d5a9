using Avalonia.Threading;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop;

/// <summary>
/// Last stop for exceptions nothing caught: each is written to the error output, and one on the UI
/// thread is shown to the user and marked handled, so the program keeps running.
/// </summary>
internal static class GlobalExceptionHandler
{
    public static void Install(IDialogService dialogService)
    {
        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
            Console.Error.WriteLine($"Unhandled exception: {e.ExceptionObject}");

        TaskScheduler.UnobservedTaskException += (_, e) =>
        {
            Console.Error.WriteLine($"Unobserved task exception: {e.Exception}");
            e.SetObserved();
        };

        Dispatcher.UIThread.UnhandledException += (_, e) =>
        {
            Console.Error.WriteLine($"Unhandled UI exception: {e.Exception}");
            e.Handled = true;
            _ = dialogService.ShowErrorAsync("Nieoczekiwany błąd", e.Exception.Message);
        };
    }
}
