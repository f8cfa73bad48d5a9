namespace CongregationDirectoryManager.Core.Features.Settings.Domain;

/// <summary>
/// Persisted user preferences, read and written through their <see cref="SettingDefinition{T}"/>.
/// A setting never written reads back as its default.
/// </summary>
public interface ISettingsStore
{
    T Get<T>(SettingDefinition<T> definition);

    void Set<T>(SettingDefinition<T> definition, T value);
}
