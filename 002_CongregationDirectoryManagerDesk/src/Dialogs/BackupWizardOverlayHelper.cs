using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// Static, so it is never instantiated; it declares no members.
/// </summary>
public static class BackupWizardOverlayHelper
{
    
}
