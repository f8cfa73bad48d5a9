using CommunityToolkit.Mvvm.ComponentModel;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>One "label: value" chip of the main window's status bar.</summary>
public sealed partial class ShellChip(string label, string value) : ObservableObject
{
    public string Label { get; } = label;

    [ObservableProperty]
    public partial string Value { get; set; } = value;
}
