/*
 * Shows a window that lets the user recover when the database will not open. The constructor lays
 * out a message, a password box and an empty stack of buttons. Configure then fills in the paths
 * and adds one button per recovery action. Every action runs through AddAction, so any exception
 * it throws is shown in the message line instead of escaping the click handler. The actions that
 * succeed end by restarting or shutting down the application through the lifetime passed to
 * Configure.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Platform.Storage;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Search;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup;
using CongregationDirectoryManager.Core.Shared.Persistence;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

/// <summary>
/// Shown instead of the main window when the database can't be opened: try again, start over with a
/// new database (the old file is moved aside), restore a backup into a new one, open the backups folder,
/// or quit.
/// </summary>
public sealed class RecoveryWindow : Window
{
    private readonly TextBlock _message = new() { TextWrapping = Avalonia.Media.TextWrapping.Wrap };
    private readonly StackPanel _actions = new() { Spacing = 8 };
    /// <summary>
    /// The restore action reads this box at the moment a backup is picked. An empty box is passed
    /// on as no password.
    /// </summary>
    private readonly TextBox _password = new() { PasswordChar = '•', Watermark = "Hasło kopii zapasowej (jeśli jest chroniona)" };

    public RecoveryWindow()
    {
        Title = "Naprawa bazy danych";
        Width = 560;
        // The width is fixed and only the height follows the content, so the window grows as
        // buttons are added.
        SizeToContent = SizeToContent.Height;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        Content = new StackPanel
        {
            Margin = new Avalonia.Thickness(24),
            Spacing = 16,
            Children = { new TextBlock { Text = "Nie udało się otworzyć bazy danych", Classes = { "dialog-title" } }, _message, _password, _actions },
        };
    }

    /// <summary>
    /// Writes both paths into the message line and appends five buttons in a fixed order. Each call
    /// appends another five, and every button captures the arguments of the call that added it.
    /// </summary>
    public void Configure(CdmDbContextFactory dbContextFactory, string databasePath, string backupsDirectory, IApplicationLifetime lifetime)
    {
        _message.Text = $"Plik bazy danych: {databasePath}\nKopie zapasowe: {backupsDirectory}";
        AddAction("Spróbuj ponownie", () =>
        {
            // If migration throws, AddAction shows the error and Restart is never reached, so the
            // window stays open for another try.
            dbContextFactory.EnsureMigrated();
            lifetime.Restart();
            return Task.CompletedTask;
        });
        AddAction("Utwórz nową bazę (obecna zostanie odłożona)", async () =>
        {
            // Moves the current file aside and starts a new database. Restart runs only after that
            // has finished.
            await new SqliteDatabaseRecoveryService(databasePath).ResetToInitialAsync();
            lifetime.Restart();
        });
        AddAction("Przywróć z kopii zapasowej (obecna baza zostanie odłożona)…", async () =>
        {
            // The picker opens in the backups folder if it can be resolved, and shows only files
            // ending in .cdmbak.
            var picked = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                Title = "Wybierz kopię zapasową",
                SuggestedStartLocation = await StorageProvider.TryGetFolderFromPathAsync(backupsDirectory),
                FileTypeFilter = [new FilePickerFileType("Kopia zapasowa") { Patterns = ["*.cdmbak"] }],
            });
            // A cancelled picker, or a pick that has no local path, ends the action quietly and
            // leaves the database untouched.
            if (picked.Count == 0 || picked[0].TryGetLocalPath() is not { } backupPath)
            {
                return;
            }

            try
            {
                // An empty password box becomes null rather than an empty password.
                await RestoreFromBackupAsync(dbContextFactory, databasePath, backupPath, string.IsNullOrEmpty(_password.Text) ? null : _password.Text);
            }
            catch (BackupPasswordRequiredException)
            {
                // Both handled cases keep the window open with advice and skip the restart. Any
                // other exception reaches AddAction and shows its own message.
                _message.Text = "Ta kopia jest chroniona hasłem: wpisz je powyżej i wybierz kopię ponownie.";
                return;
            }
            catch (InvalidBackupException)
            {
                _message.Text = "Nieprawidłowe hasło albo uszkodzony plik kopii zapasowej.";
                return;
            }

            // Restarts only after the restore has fully succeeded.
            lifetime.Restart();
        });
        AddAction("Otwórz folder kopii zapasowych", () =>
        {
            // Creating the folder first means the shell is always asked to open a folder that
            // exists, even before any backup was made.
            Directory.CreateDirectory(backupsDirectory);
            // UseShellExecute hands the folder path to the operating system shell, which opens it
            // in the default file manager.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(backupsDirectory) { UseShellExecute = true });
            return Task.CompletedTask;
        });
        AddAction("Zamknij program", () =>
        {
            lifetime.Shutdown();
            return Task.CompletedTask;
        });
    }

    /// <summary>Moves the unreadable database aside and restores the backup into a new one.</summary>
    private static async Task RestoreFromBackupAsync(CdmDbContextFactory factory, string databasePath, string backupPath, string? password)
    {
        // Builds the same document store and search index that the restore service works against,
        // from the configured directories. The index is disposed when the method returns.
        var files = new LocalDocumentFileStore(ConfigPaths.DocumentsDirectory);
        using var index = new LuceneDocumentSearchIndex(new EfDocumentService(factory, files), ConfigPaths.SearchIndexDirectory);
        var recovery = new SqliteDatabaseRecoveryService(databasePath);
        var restore = new EfDatabaseRestoreService(factory, databasePath, recovery, files, index, index);
        // Read first: a wrong password or a damaged backup leaves the database file as it is.
        var session = await restore.OpenAsync(backupPath, password);
        // Runs only after OpenAsync has accepted the backup. From this point the old file has been
        // moved aside and the new database is filled by RestoreAsync in Replace mode.
        await recovery.ResetToInitialAsync();
        await restore.RestoreAsync(session, RestoreMode.Replace, progress: null);
    }

    /// <summary>
    /// Wraps an action in a full-width button whose click handler awaits it.
    /// </summary>
    private void AddAction(string label, Func<Task> action)
    {
        var button = new Button { Content = label, HorizontalAlignment = HorizontalAlignment.Stretch };
        // The async lambda is an event handler, so an exception that escaped it could not be
        // awaited by anyone. The catch below turns any failure into text in the window.
        button.Click += async (_, _) =>
        {
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                _message.Text = ex.Message;
            }
        };
        // Buttons appear in the order AddAction is called.
        _actions.Children.Add(button);
    }
}
