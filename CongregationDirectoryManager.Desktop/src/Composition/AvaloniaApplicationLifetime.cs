/*
 * Ends or relaunches the desktop app: shutdown closes the main window when one exists and
 * otherwise shuts the classic desktop lifetime down, while restart starts the process's own
 * executable first and then shuts down.
 */
using System;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Composition;

internal sealed class AvaloniaApplicationLifetime : Core.Shared.IApplicationLifetime
{
    public void Shutdown()
    {
        // Without a classic desktop lifetime, shutdown does nothing.
        if (Application.Current?.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime classic)
        {
            return;
        }

        var window = classic.MainWindow;
        if (window is not null)
        {
            window.Close();
            return;
        }

        classic.Shutdown();
    }

    public void Restart()
    {
        var processPath = Environment.ProcessPath;
        if (!string.IsNullOrEmpty(processPath))
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = processPath,
                    UseShellExecute = true,
                });
            }
            catch
            {
                // Spawn failed; the current instance still shuts down below.
            }
        }

        // Shutdown is reached whether the path was missing, the launch threw, or it succeeded.
        Shutdown();
    }
}
