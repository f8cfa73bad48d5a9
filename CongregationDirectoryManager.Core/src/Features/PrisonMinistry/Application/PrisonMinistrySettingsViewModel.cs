using CommunityToolkit.Mvvm.ComponentModel;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using System.Linq;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;

/// <summary>Schalter des Gefängnisdienstes: die Aktivierung spiegelt das App-Setting,
/// beim Einschalten werden die vordefinierten Tags angelegt. Abnehmer hören auf
/// <see cref="EnabledChanged"/>.</summary>
public sealed partial class PrisonMinistrySettingsViewModel : ObservableObject
{
    private readonly ISettingsStore _settings;
    private readonly ITagService _tags;
    private readonly bool _loading;

    /// <summary>Beschreibung des Bereichs mit den Namen der vordefinierten Tags.</summary>
    public string Description { get; } = string.Format(
        Strings.PrisonMinistryFeatureDescriptionFormat,
        string.Join(", ", PrisonMinistryTags.Predefined.Select(t => t.Name)));

    public PrisonMinistrySettingsViewModel(ISettingsStore settings, ITagService tags)
    {
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(tags);
        _settings = settings;
        _tags = tags;
        // The guard stops the initial load from writing the setting back, seeding tags or raising
        // EnabledChanged. Only user changes after construction take those steps.
        _loading = true;
        IsEnabled = settings.Get(AppSettingKeys.PrisonMinistryEnabled);
        _loading = false;
    }

    public event EventHandler? EnabledChanged;

    [ObservableProperty]
    public partial bool IsEnabled { get; set; }

    partial void OnIsEnabledChanged(bool value)
    {
        if (_loading) return;
        // The setting is stored before seeding and before the event is raised, so listeners that
        // read the store see the new value.
        _settings.Set(AppSettingKeys.PrisonMinistryEnabled, value);
        // Beim Einschalten die vordefinierten Tags anlegen.
        if (value) PrisonMinistryTags.Seed(_tags);
        // The event is raised both when the feature is switched on and when it is switched off.
        // Setting the same value again does not reach this method, because the generated setter
        // skips unchanged values.
        EnabledChanged?.Invoke(this, EventArgs.Empty);
    }
}
