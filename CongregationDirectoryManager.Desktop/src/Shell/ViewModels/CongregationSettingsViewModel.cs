/*
 * Edits a congregation's name, number and hall address held in an ISettingsStore: the constructor
 * loads them through CongregationProfile, and Save writes them back and reloads.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Settings.Domain;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

public sealed partial class CongregationSettingsViewModel : ObservableObject
{
    private readonly ISettingsStore _settings;

    [ObservableProperty]
    private string _name = "";

    [ObservableProperty]
    private string _number = "";

    [ObservableProperty]
    private string _kingdomHallAddress = "";

    public CongregationSettingsViewModel(ISettingsStore settings)
    {
        // Checked before Load runs, since Load reads from the store.
        ArgumentNullException.ThrowIfNull(settings);
        _settings = settings;
        Load();
    }

    /// <summary>
    /// The toolkit generates a SaveCommand property for the view to bind to.
    /// </summary>
    [RelayCommand]
    private void Save()
    {
        var profile = new CongregationProfile(Name, Number, KingdomHallAddress);
        profile.Save(_settings);
        // Reloading makes the fields show the values read back from the store rather than the
        // typed text.
        Load();
    }

    private void Load()
    {
        var profile = CongregationProfile.Load(_settings);
        Name = profile.Name;
        Number = profile.Number;
        KingdomHallAddress = profile.KingdomHallAddress;
    }
}
