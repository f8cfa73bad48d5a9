using CommunityToolkit.Mvvm.ComponentModel;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>What the splash window shows while the program starts: name, version and the current step.</summary>
public sealed partial class SplashViewModel : ObservableObject
{
    public string Title => "Congregation Directory Manager";

    public string Version => AppVersion.DisplayText;

    [ObservableProperty]
    public partial string Status { get; set; } = "Uruchamianie…";
}
