/*
 * Avalonia application object that shows a splash window once the desktop lifetime is ready,
 * starts StartAsync without waiting for it, and later owns the dependency-injection container
 * built by BuildContainerAndShell. Database setup, the recovery and fatal-error windows, culture
 * and theme switching, and the on-exit automatic backup all live here. The settings store and
 * database context factory are created before any container exists, so startup, recovery and
 * backup code can use them without services; the container is later given that same settings
 * store. After the shell window loads, publishers load first, then backup, documents and update
 * checks start, and OnExit disposes the container.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup;
using CongregationDirectoryManager.Core.Shared.Persistence;
using CongregationDirectoryManager.Desktop.Composition;
using CongregationDirectoryManager.Desktop.Dialogs;
using CongregationDirectoryManager.Desktop.Features.Documents.Views;
using CongregationDirectoryManager.Desktop.Features.MeetingAttendance.ViewModels;
using CongregationDirectoryManager.Desktop.Features.MeetingAttendance.Views;
using CongregationDirectoryManager.Desktop.Features.MinistryReporting.ViewModels;
using CongregationDirectoryManager.Desktop.Features.MinistryReporting.Views;
using CongregationDirectoryManager.Desktop.Features.Outsiders.Views;
using CongregationDirectoryManager.Desktop.Features.PrisonMinistry.Views;
using CongregationDirectoryManager.Desktop.Features.PublisherRecords.Views;
using CongregationDirectoryManager.Desktop.Features.Reports.Groups.Views;
using CongregationDirectoryManager.Desktop.Features.Reports.Inactive.Views;
using CongregationDirectoryManager.Desktop.Features.Reports.Pioneers.ViewModels;
using CongregationDirectoryManager.Desktop.Features.Reports.Pioneers.Views;
using CongregationDirectoryManager.Desktop.Features.Reports.PioneerAnalysis.Views;
using CongregationDirectoryManager.Desktop.Features.Reports.CongregationAnalysis.Views;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Outsiders.Application;
using CongregationDirectoryManager.Core.Features.PrisonMinistry.Application;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application;
using CongregationDirectoryManager.Core.Features.Reports.Groups.Application;
using CongregationDirectoryManager.Core.Features.Reports.CongregationAnalysis.Application;
using CongregationDirectoryManager.Core.Features.Reports.Inactive.Application;
using CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Application;
using CongregationDirectoryManager.Desktop.Shell;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using CongregationDirectoryManager.Desktop.Shell.Views;
using CongregationDirectoryManager.Desktop.Updates;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace CongregationDirectoryManager.Desktop;

public partial class App : Application
{
    /// <summary>
    /// Null until BuildContainerAndShell runs and again after OnExit; every handler that resolves
    /// services checks it first or uses a null-conditional call.
    /// </summary>
    private ServiceProvider? _container;
    private readonly IDialogService _dialogService = new WindowDialogService();
    private readonly CdmDbContextFactory _dbContextFactory = new();
    private readonly ISettingsStore _settingsStore;
    /// <summary>
    /// Set once the exit backup has been attempted, so the window.Close call at the end of
    /// OnMainWindowClosing re-enters the handler, returns at the first check and lets the window
    /// actually close instead of looping.
    /// </summary>
    private bool _exitBackupHandled;

    public App()
    {
        _settingsStore =
            new EfSettingsStore(_dbContextFactory);
    }

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            GlobalExceptionHandler.Install(_dialogService);
            var splash = new SplashWindow
            {
                DataContext = new SplashViewModel()
            };

            desktop.MainWindow = splash;

            // The discarded task lets this method return and the splash render while startup
            // continues; an exception from that task is not observed here.
            _ = StartAsync(
                desktop,
                splash);
        }

        base.OnFrameworkInitializationCompleted();
    }

    private async void OnShellLoaded(
        object? sender,
        Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (sender is not MainWindow mainWindow)
        {
            return;
        }

        // Unsubscribing first means this startup work runs once even if Loaded is raised again.
        mainWindow.Loaded -= OnShellLoaded;

        // Publishers are awaited before the backup and documents startup work, which are then
        // started without being awaited.
        await LoadPublishersAsync();

        RunStartupBackupAsync();
        RunDocumentsStartupAsync();

        if (_container is not null)
        {
            var statusReporter = _container.GetRequiredService<IStatusReporter>();
            // A manual check builds a fresh AppUpdateService on every request, while the silent
            // check below runs once with manual: false and is not awaited.
            _container.GetRequiredService<ShellViewModel>()
                .CheckForUpdatesRequested += async (_, _) =>
                {
                    var updater = new AppUpdateService(
                        _dialogService,
                        _settingsStore,
                        statusReporter,
                        "https://updates.example");
                    await updater.CheckAsync(manual: true);
                };

            var silentUpdater = new AppUpdateService(_dialogService, _settingsStore, statusReporter, "https://updates.example");
            _ = silentUpdater.CheckAsync(manual: false);
        }
    }

    private void ReportAutomaticBackup(AutomaticBackupOutcome outcome)
    {
        // Only the two warning statuses produce a message; every other status maps to null and
        // reports nothing. For the fallback case only the directory part of outcome.Path is shown,
        // so a file under a folder displays just that folder.
        var message = outcome.Status switch
        {
            AutomaticBackupStatus.WarnedFallback =>
                string.Format(Strings.AutoBackupFallbackWarningFormat,
                    Path.GetDirectoryName(outcome.Path)),
            AutomaticBackupStatus.WarnedPasswordUnavailable =>
                Strings.AutoBackupPasswordUnavailableWarning,
            _ => null
        };

        if (message is not null)
        {
            _container?.GetRequiredService<IStatusReporter>()
                .Report(StatusSeverity.Warning, message);
        }
    }

    private async void OnMainWindowClosing(
        object sender,
        WindowClosingEventArgs e)
    {
        // Lets the close go ahead untouched when the backup was already handled, services were
        // never built, the sender is not a Window, or the OS is shutting down.
        if (_exitBackupHandled
            || _container is null
            || sender is not Window window
            || e.CloseReason == WindowCloseReason.OSShutdown)
        {
            return;
        }

        AutomaticBackupRunner? runner;
        // Any failure resolving the runner, or a configured moment other than OnExit, lets the
        // window close with no backup.
        try
        {
            runner = _container.GetRequiredService<AutomaticBackupRunner>();
            if (runner.Moment != AutoBackupMoment.OnExit)
            {
                return;
            }
        }
        catch
        {
            return;
        }

        // The flag and e.Cancel must be set before the first await: an async void handler returns
        // to its caller at that point and the cancel flag is read then, so setting it later would
        // not stop the close.
        _exitBackupHandled = true;
        e.Cancel = true;

        try
        {
            if (await runner.IsDueAsync())
            {
                // The backup runs under a progress dialog, and only when IsDueAsync reports true.
                await _dialogService.RunWithProgressAsync(
                    Strings.AutoBackupExitProgressTitle,
                    Strings.AutoBackupExitProgressMessage,
                    _ => runner.RunAsync());
            }
        }
        catch
        {
            // Backup is best-effort; closing must proceed regardless.
        }

        // Closing again re-raises Closing; the handler now returns immediately because
        // _exitBackupHandled is true.
        window.Close();
    }

    /// <summary>
    /// Returns false with a user-facing message made of the database path and the exception text
    /// when creating the config directory or migrating throws. Display-name repair runs after
    /// migration and catches its own failures, so it never makes this return false.
    /// </summary>
    private bool TryEnsureDatabase(out string error)
    {
        try
        {
            ConfigPaths.EnsureConfigDirectory();
            _dbContextFactory.EnsureMigrated();
            RepairSegmentedDisplayNames();
            error = "";
            return true;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"Database initialization failed: {ex}");
            error = "Nie udało się otworzyć bazy danych aplikacji:\n"
                    + ConfigPaths.DatabasePath + "\n\n" + ex.Message;
            return false;
        }
    }

    private void RepairSegmentedDisplayNames()
    {
        try
        {
            SegmentedDisplayNameRepair.RunOnce(_dbContextFactory, _settingsStore);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"Display-name repair failed (ignored): {ex}");
        }
    }

    private void ShowRecovery(
        IClassicDesktopStyleApplicationLifetime desktop,
        string message)
    {
        // If creating or configuring the recovery window throws, the user still gets the plain
        // fatal-error window carrying the original database message.
        try
        {
            var window = new RecoveryWindow();
            var backupsDirectory = ResolveBackupsDirectoryForRecovery();
            window.Configure(
                _dbContextFactory,
                ConfigPaths.DatabasePath,
                backupsDirectory,
                new AvaloniaApplicationLifetime());

            desktop.MainWindow = window;
            window.Show();
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"Recovery window failed: {ex}");
            ShowFatalError(desktop, Strings.DatabaseErrorWindowTitle, message);
        }
    }

    private string ResolveBackupsDirectoryForRecovery()
    {
        // Falls back to the default backup directory when resolving it from settings throws.
        try
        {
            return AutoBackupSettings.ResolveDirectory(_settingsStore);
        }
        catch
        {
            return AutoBackupSettings.DefaultDirectory;
        }
    }

    private static void ShowFatalError(
        IClassicDesktopStyleApplicationLifetime desktop,
        string title,
        string message)
    {
        // Built in code with a fixed 520 by 220 size and wrapping text, so the message can be
        // shown without any XAML view or service.
        var window = new Window
        {
            Title = title,
            Width = 520,
            Height = 220,
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            Content = new TextBlock
            {
                Text = message,
                Margin = new Avalonia.Thickness(24),
                TextWrapping = Avalonia.Media.TextWrapping.Wrap,
                VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center
            }
        };

        desktop.MainWindow = window;
        window.Show();
    }

    internal static void ApplyCulture(AppCulture culture)
    {
        // Sets pl-PL as the current and default thread culture and UI culture, so threads created
        // afterwards format with it too.
        var polish = System.Globalization.CultureInfo.GetCultureInfo("pl-PL");
        System.Globalization.CultureInfo.CurrentCulture = polish;
        System.Globalization.CultureInfo.CurrentUICulture = polish;
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = polish;
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = polish;
    }

    internal static void ApplyThemeVariant(AppThemeVariant variant)
    {
        // Any value other than Light or Dark maps to Default, which follows the platform theme.
        var themeVariant = variant switch
        {
            AppThemeVariant.Light => ThemeVariant.Light,
            AppThemeVariant.Dark => ThemeVariant.Dark,
            _ => ThemeVariant.Default
        };

        // Nothing is applied when no Application instance exists.
        if (Avalonia.Application.Current is { } application)
        {
            application.RequestedThemeVariant = themeVariant;
        }
    }

    // Last-used congregation directory, else the config dir.
    private string ResolveContainerRootDirectory()
    {
        var directory = _settingsStore.Get<string>(AppSettingKeys.LastUsedDirectory);
        return string.IsNullOrEmpty(directory)
            ? ConfigPaths.ConfigDirectory
            : directory;
    }

    private void BuildContainerAndShell(
        MainWindow mainWindow,
        string rootDirectory)
    {
        var services = new ServiceCollection();
        services.AddCdmDesktopServices(rootDirectory);
        // Registered after AddCdmDesktopServices, so resolving these types yields the same dialog
        // service and settings store instances App already uses during startup and exit.
        services.AddSingleton(_dialogService);
        services.AddSingleton(_settingsStore);

        _container = services.BuildServiceProvider();

        // The first publisher load is started as soon as the container exists, before any view can
        // be created.
        _container.GetRequiredService<PublisherListViewModel>().BeginInitialLoad();

        // Each Register pairs a view model type with the view built for it; note that
        // PublisherListViewModel is shown by ServiceReportsView.
        var viewLocator = new ViewLocator(_container)
            .Register<KartotekaViewModel, KartotekaView>()
            .Register<PublisherListViewModel, ServiceReportsView>()
            .Register<GroupManagementViewModel, GroupManagementView>()
            .Register<MonthlyReportImportViewModel, MonthlyReportImportView>()
            .Register<ServiceGroupsReportViewModel, ServiceGroupsReportView>()
            .Register<MinistryReportBrowserViewModel, MinistryReportView>()
            .Register<PioneerListBrowserViewModel, PioneerListView>()
            .Register<InactivePublisherListViewModel, InactivePublisherListView>()
            .Register<PioneerAnalysisViewModel, PioneerAnalysisView>()
            .Register<CongregationAnalysisReportViewModel, CongregationAnalysisView>()
            .Register<MeetingAttendanceBrowserViewModel, MeetingAttendanceView>()
            .Register<OutsidersViewModel, OutsidersView>()
            .Register<DocumentsViewModel, DocumentsView>()
            .Register<PrisonFacilitiesViewModel, PrisonFacilitiesView>()
            .Register<ExternalPublishersViewModel, ExternalPublishersView>()
            .Register<TransferredPublishersViewModel, TransferredPublishersView>()
            .Register<FacilityFormViewModel, FacilityFormView>()
            .Register<AssignmentFormViewModel, AssignmentFormView>()
            .Register<InmateFormViewModel, InmateFormView>()
            .Register<SettingsViewModel, SettingsView>();

        // Adding the locator to the application's DataTemplates lets content bound to these view
        // models render as their views throughout the app.
        DataTemplates.Add(viewLocator);

        // The shell view model is assigned last, after the templates exist, so its content can be
        // matched to views.
        mainWindow.DataContext = _container.GetRequiredService<ShellViewModel>();
    }

    private void OnExit(object? sender, ControlledApplicationLifetimeExitEventArgs e)
    {
        // Disposing the provider disposes the singletons it created; nulling the field makes later
        // handlers skip service lookups.
        _container?.Dispose();
        _container = null;
    }
}
