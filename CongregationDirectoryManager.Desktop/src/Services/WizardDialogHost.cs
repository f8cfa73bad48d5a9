using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

namespace CongregationDirectoryManager.Desktop.Services;

/// <summary>Joins a wizard view to its view model, and shows it in a window of its own where no overlay can be had.</summary>
public static class WizardDialogHost
{
    /// <summary>A view's own Cancel button (its SetCancelCallback) runs the view model's CancelCommand.</summary>
    public static void WireWizard(object viewModel, Control view)
    {
        if (view.GetType().GetMethod("SetCancelCallback") is { } setCancel
            && viewModel.GetType().GetProperty("CancelCommand")?.GetValue(viewModel) is ICommand cancel)
        {
            setCancel.Invoke(view, [new Action(() => cancel.Execute(null))]);
        }
    }

    /// <summary>Shows the wizard in a window owned by the main window; completes when it closes.</summary>
    public static async Task LaunchOwnedAsync(object viewModel, Control view, Action<Window> configure)
    {
        WireWizard(viewModel, view);
        view.DataContext = viewModel;
        var window = new Window
        {
            Content = view,
            SizeToContent = SizeToContent.WidthAndHeight,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
        };
        configure(window);

        if ((Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow is { } owner)
        {
            await window.ShowDialog(owner);
            return;
        }

        var closed = new TaskCompletionSource();
        window.Closed += (_, _) => closed.TrySetResult();
        window.Show();
        await closed.Task;
    }
}
