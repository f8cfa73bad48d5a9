/*
 * Shows the backup wizard as a modal overlay over a window and returns a task that finishes when
 * the overlay closes. ShowAsync places a sheet, holding the wizard and the options from
 * BuildOptions, on a scrim sized to the window. The sheet gets the view model as its data context.
 * The overlay ends through the view model's close event, the footer Cancel button, a press on the
 * scrim, or Escape. Each of these completes one shared completion source, and a UI-thread
 * continuation then unhooks the event, stops the resize tracking and removes the overlay.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Reactive;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using CongregationDirectoryManager.Desktop.Wizard;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// Full-window overlay that hosts the <see cref="BackupWizard"/> control with the backup's own options
/// (password, document files) while a backup is being made. Static, so it is never instantiated.
/// </summary>
public static class BackupWizardOverlayHelper
{
    /// <summary>
    /// Builds and installs the backup wizard overlay on the given window. Returns a task that completes
    /// when the overlay is closed or cancelled; the overlay is removed then.
    /// </summary>
    public static Task ShowAsync(Window window, BackupWizardViewModel vm)
    {
        // The flag value is never read: callers only await completion. TrySetResult lets several
        // close paths fire without throwing, and only the first one counts.
        var tcs = new TaskCompletionSource<bool>();

        var header = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 12,
            VerticalAlignment = VerticalAlignment.Center
        };
        header.Children.Add(new TextBlock { Classes = { "dialog-title" }, Text = Strings.BackupFileFilterName });
        header.Children.Add(new AttentionIndicator { VerticalAlignment = VerticalAlignment.Center });

        // DataContext is set here so the bindings created in BuildOptions and the wizard inside
        // the sheet resolve against the view model.
        var wrap = new Border
        {
            Classes = { "dialog-surface", "sheet-dialog" },
            DataContext = vm,
            Child = BackupWizardLayout.BuildHostSheetContent(
                header,
                new StackPanel { Spacing = 12, Children = { new BackupWizard { MinHeight = 120 }, BuildOptions() } })
        };

        // Left/Top alignment with explicit Width and Height set from the window bounds makes the
        // scrim cover the whole window.
        var scrim = new Border
        {
            Classes = { "modal-overlay" },
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
            Child = wrap
        };

        // Kept in a variable so the same delegate can be unsubscribed in the continuation.
        EventHandler closeRequested = (_, _) => tcs.TrySetResult(true);
        vm.WizardCloseRequested += closeRequested;

        // The footer's Cancel only cancels a running backup in the view model; on the options step it
        // also ends the wizard.
        wrap.AddHandler(Button.ClickEvent, (_, e) =>
        {
            // The match is by reference to the command instance, so any button bound to
            // CancelCommand counts. While IsBackupCancelBlocked is true, the overlay stays open.
            if (e.Source is Button { Command: var command } && ReferenceEquals(command, vm.CancelCommand) && !vm.IsBackupCancelBlocked)
            {
                tcs.TrySetResult(false);
            }
        });

        scrim.PointerPressed += (_, e) =>
        {
            // The source must be the scrim itself, so presses on the sheet or its controls do not
            // dismiss the overlay.
            if (ReferenceEquals(e.Source, scrim) && !vm.IsBackupCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
            }
        };

        scrim.KeyDown += (_, e) =>
        {
            // The key must be pressed while focus is in the scrim or its children, which the Focus
            // call below sets up.
            if (e.Key == Key.Escape && !vm.IsBackupCancelBlocked)
            {
                vm.CancelCommand.Execute(null);
                tcs.TrySetResult(false);
                e.Handled = true;
            }
        };

        // Host returns an action that later takes the scrim off the window.
        var remove = RestoreWizardOverlayHelper.Host(window, scrim);
        // Tracks window resizes until disposed in the continuation.
        var bounds = window.GetObservable(Visual.BoundsProperty).Subscribe(new AnonymousObserver<Rect>(b =>
        {
            scrim.Width = b.Width;
            scrim.Height = b.Height;
        }));
        _ = scrim.Focus();

        // FromCurrentSynchronizationContext ties cleanup to the caller's context, so ShowAsync
        // must be called on the UI thread for the overlay changes to be valid.
        return tcs.Task.ContinueWith(
            _ =>
            {
                vm.WizardCloseRequested -= closeRequested;
                bounds.Dispose();
                remove();
            },
            TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>The options step's own fields: the password lock and whether the document files go in.</summary>
    private static Control BuildOptions()
    {
        // The password box is enabled only while ProtectWithPassword is checked, and shows plain
        // text while RevealPassword is true.
        var password = new TextBox
        {
            PasswordChar = '•',
            Watermark = Strings.PasswordPlaceholder,
            [!TextBox.TextProperty] = new Binding(nameof(BackupWizardViewModel.Password), BindingMode.TwoWay),
            [!InputElement.IsEnabledProperty] = new Binding(nameof(BackupWizardViewModel.ProtectWithPassword)),
            [!TextBox.RevealPasswordProperty] = new Binding(nameof(BackupWizardViewModel.RevealPassword)),
        };

        // The whole panel is shown only on the options step. The two hint lines appear only when
        // their view-model flags are true.
        return new StackPanel
        {
            Spacing = 8,
            [!Visual.IsVisibleProperty] = new Binding(nameof(BackupWizardViewModel.IsStepOptions)),
            Children =
            {
                new CheckBox
                {
                    Content = Strings.ProtectWithPasswordLabel,
                    [!ToggleButton.IsCheckedProperty] = new Binding(nameof(BackupWizardViewModel.ProtectWithPassword), BindingMode.TwoWay),
                },
                password,
                new CheckBox
                {
                    Content = Strings.RevealPasswordLabel,
                    [!ToggleButton.IsCheckedProperty] = new Binding(nameof(BackupWizardViewModel.RevealPassword), BindingMode.TwoWay),
                },
                new CheckBox
                {
                    [!ContentControl.ContentProperty] = new Binding(nameof(BackupWizardViewModel.IncludeDocumentFilesLabel)),
                    [!ToggleButton.IsCheckedProperty] = new Binding(nameof(BackupWizardViewModel.IncludeDocumentFiles), BindingMode.TwoWay),
                },
                new TextBlock
                {
                    Text = Strings.DocumentFilesSkipped,
                    Classes = { "dialog-field-hint" },
                    [!Visual.IsVisibleProperty] = new Binding(nameof(BackupWizardViewModel.ShowDocumentFilesUncheckedHint)),
                },
                new TextBlock
                {
                    Text = "Pliki dokumentów zajmują ponad 500 MB: szyfrowanie takiej kopii potrwa dłużej i zajmie dużo pamięci.",
                    Foreground = Brushes.DarkOrange,
                    TextWrapping = TextWrapping.Wrap,
                    [!Visual.IsVisibleProperty] = new Binding(nameof(BackupWizardViewModel.ShowLargeEncryptedWarning)),
                },
            },
        };
    }
}
