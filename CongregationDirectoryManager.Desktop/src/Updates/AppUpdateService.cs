using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Shell;
using Velopack;
using Velopack.Locators;
using Velopack.Sources;

namespace CongregationDirectoryManager.Desktop.Updates;

/// <summary>
/// Checks the update feed (a Velopack release feed) for a version newer than this one, asks the user
/// through the update prompt and downloads and applies the update as chosen. A version the user
/// skipped is not offered again. The feed is <c>feedUrl</c> unless the "update-feed-url" setting
/// names another (a web address or a local folder).
/// </summary>
public sealed class AppUpdateService(
    IDialogService dialogService,
    ISettingsStore settingsStore,
    IStatusReporter statusReporter,
    string feedUrl)
{
    public static readonly SettingDefinition<string?> FeedUrlOverride = Setting.String(key: "update-feed-url");

    private const string AppId = "cdm";

    /// <summary>
    /// A manual check reports every outcome in the status bar; the automatic one only prompts when
    /// there is something to install and stays silent otherwise.
    /// </summary>
    public async Task CheckAsync(bool manual)
    {
        UpdateManager manager;
        UpdateInfo? update;
        try
        {
            manager = CreateManager();
            update = await manager.CheckForUpdatesAsync();
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"Update check failed: {ex}");
            if (manual)
            {
                statusReporter.Report(StatusSeverity.Error, $"Nie udało się sprawdzić aktualizacji: {ex.Message}");
            }

            return;
        }

        var version = update?.TargetFullRelease.Version.ToString();
        if (update is null || version == settingsStore.Get(AppSettingKeys.SkippedUpdateVersion))
        {
            if (manual)
            {
                statusReporter.Report(StatusSeverity.Info, $"Masz najnowszą wersję programu ({AppVersion.DisplayText}).");
            }

            return;
        }

        var choice = await dialogService.ShowUpdatePromptAsync(
            "Dostępna aktualizacja",
            $"Dostępna jest nowa wersja programu: {version} (zainstalowana: {AppVersion.DisplayText}).",
            offerSkip: true);

        switch (choice)
        {
            case UpdatePromptChoice.SkipVersion:
                settingsStore.Set(AppSettingKeys.SkippedUpdateVersion, version);
                statusReporter.Report(StatusSeverity.Info, $"Wersja {version} nie będzie więcej proponowana.");
                break;
            case UpdatePromptChoice.ApplyNow:
            case UpdatePromptChoice.ApplyOnExit:
                await ApplyAsync(manager, update, choice == UpdatePromptChoice.ApplyNow);
                break;
        }
    }

    private async Task ApplyAsync(UpdateManager manager, UpdateInfo update, bool now)
    {
        try
        {
            await dialogService.ShowWithProgressAsync(
                "Pobieranie aktualizacji",
                async progress => { await manager.DownloadUpdatesAsync(update, progress.Report); return true; });

            if (now)
            {
                manager.ApplyUpdatesAndRestart(update.TargetFullRelease);
            }
            else
            {
                // Velopack's updater waits for this process to end, then installs without restarting it.
                manager.WaitExitThenApplyUpdates(update.TargetFullRelease, silent: true, restart: false);
                statusReporter.Report(StatusSeverity.Info, "Aktualizacja zostanie zainstalowana po zamknięciu programu.");
            }
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"Update failed: {ex}");
            statusReporter.Report(StatusSeverity.Error, $"Nie udało się zainstalować aktualizacji: {ex.Message}");
        }
    }

    private UpdateManager CreateManager()
    {
        var feed = settingsStore.Get(FeedUrlOverride);
        if (string.IsNullOrWhiteSpace(feed))
        {
            feed = feedUrl;
        }

        IUpdateSource source = Uri.TryCreate(feed, UriKind.Absolute, out var uri) && uri.Scheme is "http" or "https"
            ? new SimpleWebSource(uri)
            : new SimpleFileSource(new DirectoryInfo(uri?.IsFile == true ? uri.LocalPath : feed));

        // Program.Main sets Velopack's locator up. A copy that no Velopack installer put in place (run
        // from a build folder) still checks and downloads, as this version, into a folder of its own;
        // installing then needs the installed program's updater, which such a copy doesn't have.
        var installed = VelopackLocator.IsCurrentSet ? new UpdateManager(source) : null;
        return installed?.IsInstalled == true
            ? installed
            : new UpdateManager(source, null, new TestVelopackLocator(
                AppId, AppVersion.DisplayText, Path.Combine(Path.GetTempPath(), "cdm-updates"), null));
    }
}
