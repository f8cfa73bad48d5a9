using Avalonia.Controls.ApplicationLifetimes;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using CongregationDirectoryManager.Desktop.Shell.Views;
using Microsoft.Extensions.DependencyInjection;

namespace CongregationDirectoryManager.Desktop;

public partial class App
{
    /// <summary>
    /// Behind the splash: opens (creating or migrating) the database, then builds the container and
    /// shows the main window. A database that can't be opened leads to the recovery window.
    /// </summary>
    private async Task StartAsync(IClassicDesktopStyleApplicationLifetime desktop, SplashWindow splash)
    {
        var splashViewModel = (SplashViewModel)splash.DataContext!;
        splashViewModel.Status = "Otwieranie bazy danych…";

        // Off the UI thread, so the splash keeps drawing while the database migrates.
        var error = "";
        if (!await Task.Run(() => TryEnsureDatabase(out error)))
        {
            ShowRecovery(desktop, error);
            splash.Close();
            return;
        }

        ApplyCulture(_settingsStore.Get(AppSettingKeys.AppCulture));
        ApplyThemeVariant(_settingsStore.Get(AppSettingKeys.ThemeVariant));
        splashViewModel.Status = "Wczytywanie danych…";

        var mainWindow = new MainWindow();
        BuildContainerAndShell(mainWindow, ResolveContainerRootDirectory());
        mainWindow.Loaded += OnShellLoaded;
        mainWindow.Closing += OnMainWindowClosing;
        desktop.Exit += OnExit;

        desktop.MainWindow = mainWindow;
        mainWindow.Show();
        splash.Close();
    }

    /// <summary>Waits for the publisher list's first load (begun while the shell was built).</summary>
    private async Task LoadPublishersAsync()
    {
        if (_container is null)
        {
            return;
        }

        try
        {
            await _container.GetRequiredService<PublisherListViewModel>().LoadCommand.ExecuteAsync(null);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"Loading publishers failed: {ex}");
            _container.GetRequiredService<IStatusReporter>().Report(StatusSeverity.Error, ex.Message);
        }
    }

    /// <summary>Runs the automatic backup when it is set to run at start; only its warnings are shown.</summary>
    private async void RunStartupBackupAsync()
    {
        if (_container is null)
        {
            return;
        }

        try
        {
            var runner = _container.GetRequiredService<AutomaticBackupRunner>();
            if (runner.Moment == AutoBackupMoment.Startup)
            {
                ReportAutomaticBackup(await runner.RunAsync());
            }
        }
        catch (Exception ex)
        {
            // Backup is best-effort; the program goes on without it.
            Console.Error.WriteLine($"Startup backup failed: {ex}");
        }
    }

    /// <summary>
    /// Opens the document search index and resumes processing of documents an earlier run left
    /// unfinished, with a warning that names how many there are.
    /// </summary>
    private async void RunDocumentsStartupAsync()
    {
        if (_container is null)
        {
            return;
        }

        try
        {
            await _container.GetRequiredService<IDocumentSearchIndex>().InitializeAsync(CancellationToken.None);

            var documents = _container.GetRequiredService<IDocumentService>();
            documents.ResetRunningToPending();
            var pending = documents.ListPendingIds().Count;
            await _container.GetRequiredService<IDocumentProcessingQueue>().RecoverAsync(CancellationToken.None);
            if (pending > 0)
            {
                _container.GetRequiredService<IStatusReporter>().Report(
                    StatusSeverity.Warning, string.Format(Strings.DocumentsStartupWarningFormat, pending));
            }
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"Documents startup failed: {ex}");
        }
    }
}
