using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared.Persistence;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Resolves the stored auto-backup settings into the concrete values the service needs — one place
/// to read each key, so the background trigger, on-demand runs, and the settings page can't drift apart.
/// </summary>
public static class AutoBackupSettings
{
    /// <summary>How many automatic backups are kept when nothing else is configured.</summary>
    public const int DefaultMaxCount = 5;

    /// <summary>Lowest "last N" values the settings page offers — at least one backup is always kept.</summary>
    public const int MinMaxCount = 1;

    /// <summary>Highest "last N" values the settings page offers.</summary>
    public const int MaxMaxCount = 99;

    /// <summary>Default folder — lives under CdmData\Config\backups, beside the saved connection.</summary>
    public static string DefaultDirectory => Path.Combine(ConfigPaths.ConfigDirectory, "backups");

    /// <summary>
    /// The folder to write into: the configured <c>AutoBackupFolder</c> if set, else
    /// <see cref="DefaultDirectory"/>.
    /// </summary>
    public static string ResolveDirectory(ISettingsStore settings)
    {
        ArgumentNullException.ThrowIfNull(settings);

        // A value that is only whitespace counts as unset, so a blanked-out folder field falls
        // back to the default rather than writing into the working directory.
        var configured = settings.Get<string>(AppSettingKeys.AutoBackupFolder);
        return string.IsNullOrWhiteSpace(configured) ? DefaultDirectory : configured;
    }

    /// <summary>The minimum gap between successive automatic backups, from the <c>AutoBackupFrequency</c> setting.</summary>
    public static TimeSpan ResolveMinInterval(ISettingsStore settings)
    {
        ArgumentNullException.ThrowIfNull(settings);

        // Any value other than EveryTime or Weekly, including the enum's default for a missing
        // key, resolves to one day.
        return settings.Get<AutoBackupFrequency>(AppSettingKeys.AutoBackupFrequency) switch
        {
            AutoBackupFrequency.EveryTime => TimeSpan.Zero,
            AutoBackupFrequency.Weekly => TimeSpan.FromDays(7),
            _ => TimeSpan.FromDays(1),
        };
    }

    /// <summary>How many automatic backups are kept, from the <c>AutoBackupMaxCount</c> setting (clamped to at least 1).</summary>
    public static int ResolveMaxCount(ISettingsStore settings)
    {
        // The clamp below means the result is always between 1 and 99; a stored 0 becomes 1 and a
        // stored 500 becomes 99.
        ArgumentNullException.ThrowIfNull(settings);

        // Clamp to the configured range, not just non-negative, so a stored 0 or a number somehow
        // outside what the settings page can ask for can't make pruning delete the backup that was
        // just written.
        return Math.Clamp(settings.Get<int>(AppSettingKeys.AutoBackupMaxCount), MinMaxCount, MaxMaxCount);
    }
}
