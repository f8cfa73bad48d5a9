/*
 * Checks when automatic backups are written and where, through AutomaticBackupService with
 * explicit options and through AutomaticBackupRunner, which takes its folder, frequency and
 * protected password from the settings store. Each test works in its own BackupSite and checks
 * both the results returned and the files left on disk.
 */
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup;
using Xunit;

namespace CongregationDirectoryManager.Tests.Backup;

public class AutomaticBackupRuleTests
{
    /// <summary>
    /// Every service falls back to the site's "zapas" folder, and keep defaults to five.
    /// </summary>
    private static AutomaticBackupService Service(BackupSite site, string directory, TimeSpan interval, int keep = 5) =>
        new(site.Backup, site.Factory, new AutomaticBackupOptions(directory, site.At("zapas"), interval, keep));

    [Fact]
    public async Task An_unusable_folder_falls_back_and_says_so()
    {
        using var site = new BackupSite();
        await site.SeedAsync();
        // An empty file named "plik" makes "plik/kopie" a folder that can't be created, so only
        // the fallback is left to write into.
        File.WriteAllText(site.At("plik"), "");

        var result = await Service(site, Path.Combine(site.At("plik"), "kopie"), TimeSpan.Zero).RunAsync();

        Assert.True(result!.UsedFallbackDirectory);
        Assert.Equal(site.At("zapas"), Path.GetDirectoryName(result.Path));
    }

    [Fact]
    public async Task Backups_are_due_by_data_and_interval_and_only_the_newest_automatic_ones_are_kept()
    {
        using var site = new BackupSite();
        // With nothing seeded yet, even a zero interval yields no backup.
        Assert.Null(await Service(site, site.At("kopie"), TimeSpan.Zero).RunAsync());
        await site.SeedAsync();
        var daily = Service(site, site.At("dzienne"), TimeSpan.FromDays(1));
        Assert.NotNull(await daily.RunAsync());
        // The second daily run falls within a day of the first, so it writes nothing.
        Assert.Null(await daily.RunAsync());

        Directory.CreateDirectory(site.At("kopie"));
        File.WriteAllText(site.At("kopie/moja.cdmbak"), "");
        var every = Service(site, site.At("kopie"), TimeSpan.Zero, keep: 2);
        var paths = new[] { await every.RunAsync(), await every.RunAsync(), await every.RunAsync() };

        // With keep 2 and three runs, the first backup is pruned, while the hand-made moja.cdmbak
        // stays.
        Assert.Equal([.. paths[1..].Select(p => p!.Path).Append(site.At("kopie/moja.cdmbak")).Order()],
            Directory.GetFiles(site.At("kopie")).Order());
    }

    [Fact]
    public async Task The_runner_follows_the_settings_and_protects_with_the_stored_password()
    {
        using var site = new BackupSite();
        await site.SeedAsync();
        var settings = new EfSettingsStore(site.Factory);
        var protector = new UserKeySecretProtector(site.At("secret.key"));
        settings.Set(AppSettingKeys.AutoBackupFolder, site.At("auto"));
        settings.Set(AppSettingKeys.AutoBackupFrequency, AutoBackupFrequency.EveryTime);
        settings.Set(AppSettingKeys.AutoBackupProtectedPassword, protector.Protect("hasło"));
        var runner = new AutomaticBackupRunner(site.Backup, site.Factory, settings, protector);

        var written = await runner.RunAsync();
        // No key file exists at other.key, so Unprotect returns null and this runner reports
        // PasswordUnavailable without writing.
        var otherUser = await new AutomaticBackupRunner(site.Backup, site.Factory, settings, new UserKeySecretProtector(site.At("other.key"))).RunAsync();
        settings.Set(AppSettingKeys.AutoBackupFrequency, AutoBackupFrequency.Daily);
        // The exit backup holds the window only when one is due; one was written a moment ago.
        Assert.False(await runner.IsDueAsync());
        // Once disabled, the final run reports NotDue, and the single file in "auto" shows that
        // only the first run wrote one.
        settings.Set(AppSettingKeys.AutoBackupEnabled, false);

        Assert.Equal(AutomaticBackupStatus.Written, written.Status);
        Assert.Equal("aes-256-gcm", (await site.Restore.OpenAsync(written.Path!, "hasło")).Manifest.Encryption);
        Assert.Equal(AutomaticBackupStatus.PasswordUnavailable, otherUser.Status);
        Assert.Equal(AutomaticBackupStatus.NotDue, (await runner.RunAsync()).Status);
        Assert.Single(Directory.GetFiles(site.At("auto")));
    }
}
