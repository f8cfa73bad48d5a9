using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Reactive;
using CongregationDirectoryManager.Core.Features.Settings.Application;
using CongregationDirectoryManager.Desktop.Controls;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using CongregationDirectoryManager.Desktop.Wizard;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// Full-window overlay that hosts the <see cref="BackupWizard"/> control to replace
/// the backup &amp; restore sections while an operation is active.
/// </summary>
public static class RestoreWizardOverlayHelper
{
    /// <summary>
    /// Builds and installs the restore wizard overlay on the given window.
    /// Returns a task that completes when the overlay is dismissed by the user.
    /// </summary>
    public static Task ShowAsync(
        Window window,
        RestoreWizardViewModel vm,
        ExternalStorageAccess externalStorageAccess)
    {
        // The result value is not meaningful to callers here; the task only signals that the
        // overlay has gone, and TrySetResult lets several dismissal paths race without throwing.
        var tcs = new TaskCompletionSource<bool>();

        var txTitle = new TextBlock
        {
            Classes = { "dialog-title" },
            Text = Core.Localization.Strings.BackupPhaseRestoreTitle
        };

        var txEta = new TextBlock
        {
            Classes = { "backup-busy-eta" }
        };

        var header = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 12,
            VerticalAlignment = VerticalAlignment.Center
        };
        header.Children.Add(txTitle);
        header.Children.Add(new AttentionIndicator { VerticalAlignment = VerticalAlignment.Center });
        header.Children.Add(txEta);

        var wizard = new BackupWizard
        {
            MinHeight = 240
        };

        var wrap = new Border
        {
            Classes = { "dialog-surface", "sheet-dialog" },
            DataContext = vm,
            Child = BackupWizardLayout.BuildHostSheetContent(header, new StackPanel { Spacing = 12, Children = { wizard, BuildOptions() } })
        };

        var scrim = new Border
        {
            Classes = { "modal-overlay" },
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
            Child = wrap
        };

        // The view model can end the wizard on its own, such as after a finished restore;
        // completing here ends the awaited task even without a click or key press.
        vm.Dismissed += () => tcs.TrySetResult(false);

        scrim.PointerPressed += (_, e) =>
        {
            // Only a press on the scrim itself counts as outside; presses inside the sheet bubble
            // up with a different source and must not cancel.
            if (ReferenceEquals(e.Source, scrim) && !vm.IsRestoreCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
            }
        };

        scrim.KeyDown += (_, e) =>
        {
            if (e.Key == Key.Escape && !vm.IsRestoreCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
                e.Handled = true;
            }
        };

        var remove = Host(window, scrim);

        // The scrim is left/top aligned over the window's content, so it is sized explicitly to
        // follow every window resize and keep covering the whole window.
        window.GetObservable(Visual.BoundsProperty).Subscribe(new AnonymousObserver<Rect>(bounds =>
        {
            scrim.Width = bounds.Width;
            scrim.Height = bounds.Height;
        }));
        // Focus is needed so Escape reaches the scrim's KeyDown handler.
        _ = scrim.Focus();

        // The overlay goes once the wizard has been dismissed.
        return tcs.Task.ContinueWith(_ => remove(), TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// Lays the overlay over the window's content, as the dialog service lays its dialogs, so the
    /// confirmations and errors the wizard opens draw above it. Returns what takes it away.
    /// </summary>
    internal static Action Host(Window window, Control overlay)
    {
        if (window.Content is not Control content)
            return () => { };
        var host = new Grid();
        window.Content = host;
        host.Children.Add(content);
        host.Children.Add(overlay);
        return () =>
        {
            host.Children.Clear();
            window.Content = content;
        };
    }

    /// <summary>The options step's own fields: the backup's password, the restore mode and the preview.</summary>
    private static Control BuildOptions()
    {
        var password = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            [!Visual.IsVisibleProperty] = new Binding(nameof(RestoreWizardViewModel.IsPasswordNeeded)),
            Children =
            {
                new TextBox
                {
                    Width = 240,
                    PasswordChar = '•',
                    Watermark = Core.Localization.Strings.EnterPasswordPlaceholder,
                    [!TextBox.TextProperty] = new Binding(nameof(RestoreWizardViewModel.Password), BindingMode.TwoWay),
                },
                new Button { Content = "Otwórz", [!Button.CommandProperty] = new Binding(nameof(RestoreWizardViewModel.OpenCommand)) },
            },
        };

        return new StackPanel
        {
            Spacing = 8,
            [!Visual.IsVisibleProperty] = new Binding(nameof(RestoreWizardViewModel.IsStepOptions)),
            Children =
            {
                password,
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 12,
                    Children =
                    {
                        new RadioButton
                        {
                            GroupName = "restore-mode",
                            Content = "Dołącz brakujące dane",
                            [!ToggleButton.IsCheckedProperty] = new Binding(nameof(RestoreWizardViewModel.IsMerge), BindingMode.TwoWay),
                        },
                        new RadioButton
                        {
                            GroupName = "restore-mode",
                            Content = "Zastąp wszystkie dane",
                            [!ToggleButton.IsCheckedProperty] = new Binding(nameof(RestoreWizardViewModel.IsReplace), BindingMode.TwoWay),
                        },
                    },
                },
                new TextBlock { TextWrapping = TextWrapping.Wrap, [!TextBlock.TextProperty] = new Binding(nameof(RestoreWizardViewModel.Message)) },
                new ItemsControl
                {
                    [!ItemsControl.ItemsSourceProperty] = new Binding(nameof(RestoreWizardViewModel.Rows)),
                    ItemTemplate = new FuncDataTemplate<RestoreProjectionRow>((row, _) => new TextBlock
                    {
                        Text = row is null ? "" : $"{row.Label}: {row.Count}",
                    }),
                },
            },
        };
    }
}
