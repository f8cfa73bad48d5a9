/*
 * Reads three pioneer goal values from the settings store once, when constructed, and holds edits
 * to them only in memory until the Save command writes all three back to the store.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Settings.Domain;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>
/// The pioneer goals the pioneer analysis and the publisher list measure against: the yearly goal, the
/// threshold for continuing, and the monthly reference.
/// </summary>
public sealed partial class PioneerThresholdSettingsViewModel : ObservableObject
{
    private readonly ISettingsStore _settings;

    public PioneerThresholdSettingsViewModel(ISettingsStore settings)
    {
        _settings = settings;
        // Read once here, so a value changed in the store after construction does not show until a
        // new instance is created.
        AnnualGoal = settings.Get(AppSettingKeys.PioneerAnnualGoal);
        ContinuationThreshold = settings.Get(AppSettingKeys.PioneerContinuationThreshold);
        MonthlyReference = settings.Get(AppSettingKeys.PioneerMonthlyReference);
    }

    [ObservableProperty]
    public partial int AnnualGoal { get; set; }

    [ObservableProperty]
    public partial int ContinuationThreshold { get; set; }

    [ObservableProperty]
    public partial int MonthlyReference { get; set; }

    [RelayCommand]
    private void Save()
    {
        // All three values are written on each save, whether or not they were edited.
        _settings.Set(AppSettingKeys.PioneerAnnualGoal, AnnualGoal);
        _settings.Set(AppSettingKeys.PioneerContinuationThreshold, ContinuationThreshold);
        _settings.Set(AppSettingKeys.PioneerMonthlyReference, MonthlyReference);
    }
}
