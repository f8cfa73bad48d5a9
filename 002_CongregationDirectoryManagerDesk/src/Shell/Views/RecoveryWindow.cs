using Avalonia.Controls;
using Avalonia.Layout;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup;
using CongregationDirectoryManager.Core.Shared.Persistence;

namespace CongregationDirectoryManager.Desktop.Shell.Views;

/// <summary>
/// Shown instead of the main window when the database can't be opened: try again, start over with a
/// new database (the old file is moved aside), open the backups folder, or quit.
/// </summary>
public sealed class RecoveryWindow : Window
{
    private readonly TextBlock _message = new() { TextWrapping = Avalonia.Media.TextWrapping.Wrap };
    private readonly StackPanel _actions = new() { Spacing = 8 };

    public RecoveryWindow()
    {
        Title = "Naprawa bazy danych";
        Width = 560;
        SizeToContent = SizeToContent.Height;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        Content = new StackPanel
        {
            Margin = new Avalonia.Thickness(24),
            Spacing = 16,
            Children = { new TextBlock { Text = "Nie udało się otworzyć bazy danych", Classes = { "dialog-title" } }, _message, _actions },
        };
    }

    public void Configure(CdmDbContextFactory dbContextFactory, string databasePath, string backupsDirectory, IApplicationLifetime lifetime)
    {
        _message.Text = $"Plik bazy danych: {databasePath}\nKopie zapasowe: {backupsDirectory}";
        AddAction("Spróbuj ponownie", () =>
        {
            dbContextFactory.EnsureMigrated();
            lifetime.Restart();
            return Task.CompletedTask;
        });
        AddAction("Utwórz nową bazę (obecna zostanie odłożona)", async () =>
        {
            await new SqliteDatabaseRecoveryService(databasePath).ResetToInitialAsync();
            lifetime.Restart();
        });
        AddAction("Otwórz folder kopii zapasowych", () =>
        {
            Directory.CreateDirectory(backupsDirectory);
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(backupsDirectory) { UseShellExecute = true });
            return Task.CompletedTask;
        });
        AddAction("Zamknij program", () =>
        {
            lifetime.Shutdown();
            return Task.CompletedTask;
        });
    }

    private void AddAction(string label, Func<Task> action)
    {
        var button = new Button { Content = label, HorizontalAlignment = HorizontalAlignment.Stretch };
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
        _actions.Children.Add(button);
    }
}
