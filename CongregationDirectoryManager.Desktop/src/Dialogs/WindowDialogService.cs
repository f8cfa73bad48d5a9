/*
 * Implements the application's dialog service on top of an Avalonia desktop window. It covers
 * native storage pickers for folders, open files and save targets, shell launching for files and
 * folders, and in-window modal overlays for prompts, confirmations, progress and larger feature
 * dialogs. Every entry point first resolves the main window as owner; when there is none, pickers
 * return null or an empty list and prompts write to standard error and return a fixed fallback
 * value. The simple prompts describe their controls as DialogParts from a callback handed to
 * ShowOverlayAsync, which swaps the window content for a grid holding the original content, a
 * scrim and the dialog, waits on a TaskCompletionSource that buttons, Enter, Escape or a scrim
 * click complete, then restores the original content. ShowWithProgressAsync performs the same swap
 * around a caller's work function instead of a completion source.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using System.Diagnostics;

namespace CongregationDirectoryManager.Desktop.Dialogs;

/// <summary>
/// Keeps no fields, so each call resolves the owner window afresh and separate instances behave
/// identically.
/// </summary>
public sealed class WindowDialogService : IDialogService
{
    /// <summary>
    /// Shows the platform folder picker for one folder and returns its local file-system path, or
    /// null when there is no main window, the user cancels, or the chosen item has no local path.
    /// </summary>
    public async Task<string?> PickFolderAsync(string title)
    {
        ArgumentNullException.ThrowIfNull(title);

        var owner = ResolveOwner();
        if (owner is null) return null;

        var provider = owner.StorageProvider;
        var options = new FolderPickerOpenOptions
        {
            Title = title,
            AllowMultiple = false,
        };

        var result = await provider.OpenFolderPickerAsync(options);
        // The picker returns an empty list, not null, when the user cancels.
        if (result.Count == 0) return null;

        // TryGetLocalPath yields null for storage items not backed by a local path, so callers
        // must handle null even after a successful pick.
        return result[0].TryGetLocalPath();
    }

    /// <summary>
    /// Opens a directory with the OS shell's default handler; a blank or nonexistent path is a
    /// no-op and launch failures are swallowed, so the caller never learns whether anything opened.
    /// </summary>
    public void OpenFolder(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path)) return;
        try
        {
            // UseShellExecute lets the shell pick the handler for a directory rather than trying
            // to run it as an executable.
            var psi = new ProcessStartInfo { FileName = path, UseShellExecute = true };
            // The using only disposes the local Process object; the launched program is neither
            // waited on nor closed.
            using var proc = Process.Start(psi);
        }
        catch
        {
            // No compositor / no Explorer (headless tests, broken shell) — drop silently.
        }
    }

    /// <summary>
    /// Save picker fixed to PDF: default extension pdf and a single PDF filter, with the overwrite
    /// prompt on so an existing file is only returned after the user agrees to replace it. Returns
    /// null when there is no window, the user cancels or the target has no local path.
    /// </summary>
    public async Task<string?> SaveFileAsync(string title, string suggestedFileName)
    {
        ArgumentNullException.ThrowIfNull(title);

        var owner = ResolveOwner();
        if (owner is null) return null;

        var provider = owner.StorageProvider;
        var options = new FilePickerSaveOptions
        {
            Title = title,
            SuggestedFileName = suggestedFileName,
            DefaultExtension = "pdf",
            ShowOverwritePrompt = true,
            FileTypeChoices =
            [
                new FilePickerFileType("PDF")
                {
                    Patterns = ["*.pdf"],
                    MimeTypes = ["application/pdf"],
                },
            ],
        };

        var file = await provider.SaveFilePickerAsync(options);
        return file?.TryGetLocalPath();
    }

    /// <summary>
    /// General save picker for any single extension; the filter name is the label shown in the
    /// dialog's type list.
    /// </summary>
    public async Task<string?> SaveFileAsync(
        string title,
        string suggestedFileName,
        string extension,
        string filterName)
    {
        ArgumentNullException.ThrowIfNull(title);
        // Extension and filter name must be non-empty, because both feed the only file-type
        // choice.
        ArgumentException.ThrowIfNullOrEmpty(extension);
        ArgumentException.ThrowIfNullOrEmpty(filterName);

        var owner = ResolveOwner();
        if (owner is null) return null;

        // TrimStart('.') accepts either spelling: ".csv" and "csv" both become "csv", giving
        // DefaultExtension "csv" and the pattern "*.csv" instead of "*..csv".
        var ext = extension.TrimStart('.');
        var provider = owner.StorageProvider;
        var options = new FilePickerSaveOptions
        {
            Title = title,
            SuggestedFileName = suggestedFileName,
            DefaultExtension = ext,
            ShowOverwritePrompt = true,
            FileTypeChoices =
            [
                new FilePickerFileType(filterName)
                {
                    // Only a glob pattern is set here, no MIME type, since the extension is
                    // caller-defined.
                    Patterns = [$"*.{ext}"],
                },
            ],
        };

        var file = await provider.SaveFilePickerAsync(options);
        return file?.TryGetLocalPath();
    }

    /// <summary>
    /// Single-file open picker limited to legacy and Open XML Excel workbooks; returns null on
    /// cancel or when the file has no local path.
    /// </summary>
    public async Task<string?> OpenExcelFileAsync(string title)
    {
        ArgumentNullException.ThrowIfNull(title);

        var owner = ResolveOwner();
        if (owner is null) return null;

        var provider = owner.StorageProvider;
        var options = new FilePickerOpenOptions
        {
            Title = title,
            AllowMultiple = false,
            FileTypeFilter =
            [
                new FilePickerFileType(Strings.ExcelSheetFilterName)
                {
                    Patterns = ["*.xls", "*.xlsx"],
                    MimeTypes = ["application/vnd.ms-excel", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"],
                },
            ],
        };

        var result = await provider.OpenFilePickerAsync(options);
        return result.Count == 0 ? null : result[0].TryGetLocalPath();
    }

    /// <summary>
    /// Multi-select picker accepting PDFs and Excel sheets mixed in one selection.
    /// </summary>
    public async Task<IReadOnlyList<string>> OpenContactFilesAsync(string title)
    {
        ArgumentNullException.ThrowIfNull(title);

        var owner = ResolveOwner();
        if (owner is null) return [];

        var provider = owner.StorageProvider;
        var options = new FilePickerOpenOptions
        {
            Title = title,
            AllowMultiple = true,
            FileTypeFilter =
            [
                new FilePickerFileType(Strings.ContactFilesFilterName)
                {
                    Patterns = ["*.pdf", "*.xls", "*.xlsx"],
                    MimeTypes = ["application/pdf", "application/vnd.ms-excel", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"],
                },
            ],
        };

        var result = await provider.OpenFilePickerAsync(options);
        // Items without a local path are dropped rather than returned as null, so the list can be
        // shorter than the selection, and cancelling yields an empty list. The p! only silences
        // the nullable warning after the filter.
        return result
            .Select(f => f.TryGetLocalPath())
            .Where(p => !string.IsNullOrEmpty(p))
            .Select(p => p!)
            .ToList();
    }

    /// <summary>
    /// Same multi-select flow as OpenContactFilesAsync but limited to PDF files.
    /// </summary>
    public async Task<IReadOnlyList<string>> OpenS21PdfFilesAsync(string title)
    {
        ArgumentNullException.ThrowIfNull(title);

        var owner = ResolveOwner();
        if (owner is null) return [];

        var provider = owner.StorageProvider;
        var options = new FilePickerOpenOptions
        {
            Title = title,
            AllowMultiple = true,
            FileTypeFilter =
            [
                new FilePickerFileType("PDF")
                {
                    Patterns = ["*.pdf"],
                    MimeTypes = ["application/pdf"],
                },
            ],
        };

        var result = await provider.OpenFilePickerAsync(options);
        return result
            .Select(f => f.TryGetLocalPath())
            .Where(p => !string.IsNullOrEmpty(p))
            .Select(p => p!)
            .ToList();
    }

    /// <summary>
    /// Same multi-select flow accepting PDF and Excel report sheets.
    /// </summary>
    public async Task<IReadOnlyList<string>> OpenMonthlyReportFilesAsync(string title)
    {
        ArgumentNullException.ThrowIfNull(title);

        var owner = ResolveOwner();
        if (owner is null) return [];

        var provider = owner.StorageProvider;
        var options = new FilePickerOpenOptions
        {
            Title = title,
            AllowMultiple = true,
            FileTypeFilter =
            [
                new FilePickerFileType(Strings.MonthlyReportSheetsFilterName)
                {
                    Patterns = ["*.pdf", "*.xls", "*.xlsx"],
                    MimeTypes = ["application/pdf", "application/vnd.ms-excel", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"],
                },
            ],
        };

        var result = await provider.OpenFilePickerAsync(options);
        return result
            .Select(f => f.TryGetLocalPath())
            .Where(p => !string.IsNullOrEmpty(p))
            .Select(p => p!)
            .ToList();
    }

    /// <summary>
    /// Single-file picker for backup files, filtered by a custom extension with no MIME type.
    /// </summary>
    public async Task<string?> OpenBackupFileAsync(string title)
    {
        ArgumentNullException.ThrowIfNull(title);

        var owner = ResolveOwner();
        if (owner is null) return null;

        var provider = owner.StorageProvider;
        var options = new FilePickerOpenOptions
        {
            Title = title,
            AllowMultiple = false,
            FileTypeFilter =
            [
                new FilePickerFileType(Strings.BackupFileFilterName)
                {
                    Patterns = ["*.cdmbak"],
                },
            ],
        };

        var result = await provider.OpenFilePickerAsync(options);
        return result.Count == 0 ? null : result[0].TryGetLocalPath();
    }

    /// <summary>
    /// Masked text prompt that returns the entered password, or null on Cancel, Escape, a scrim
    /// click or a missing window; an empty string is never returned.
    /// </summary>
    public async Task<string?> ShowPasswordPromptAsync(string title, string message)
    {
        ArgumentNullException.ThrowIfNull(title);
        ArgumentNullException.ThrowIfNull(message);

        var owner = ResolveOwner();
        if (owner is null)
        {
            // Without a window the prompt text is only logged, and the caller sees the same null
            // as a cancel.
            Console.Error.WriteLine($"[{title}] {message}");
            return null;
        }

        // null is the overlay's cancel result, so Escape and scrim clicks end the dialog exactly
        // like the Cancel button.
        return await ShowOverlayAsync<string?>(owner, null, tcs =>
        {
            var input = new TextBox
            {
                PasswordChar = '•',
                Watermark = Strings.PasswordFieldLabel,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
            var reveal = new CheckBox { Content = Strings.RevealPasswordLabel };
            // Toggling the checkbox shows or masks the typed characters; an indeterminate (null)
            // state counts as masked.
            reveal.IsCheckedChanged += (_, _) => input.RevealPassword = reveal.IsChecked ?? false;

            var confirm = PrimaryButton(Strings.ReadAction);
            // Confirm starts disabled and is re-enabled by the text observer below once anything
            // is typed.
            confirm.IsEnabled = false;
            var cancel = SecondaryButton(Strings.Cancel);

            // The observer fires on each text change, keeping the Confirm button's enabled state
            // in step with whether the box is empty.
            input.GetObservable(TextBox.TextProperty).Subscribe(new Avalonia.Reactive.AnonymousObserver<string?>(_ =>
                confirm.IsEnabled = !string.IsNullOrEmpty(input.Text)));

            // The click handler checks the text again, so even if the button were enabled on empty
            // input no empty password would be returned.
            confirm.Click += (_, _) => { if (!string.IsNullOrEmpty(input.Text)) tcs.TrySetResult(input.Text); };
            cancel.Click += (_, _) => tcs.TrySetResult(null);

            var body = new StackPanel { Spacing = 12 };
            body.Children.Add(BodyText(message));
            body.Children.Add(new StackPanel
            {
                Spacing = 4,
                Children =
                {
                    new TextBlock { Text = Strings.PasswordFieldLabel, Classes = { "dialog-field-label" } },
                    input,
                    reveal,
                },
            });
            var footer = TwoButtonFooter(confirm, cancel);

            // Enter follows the same rule as Confirm: it completes only with non-empty text and
            // otherwise does nothing.
            return new DialogParts(BuildSurface(title, body, footer),
                FocusTarget: input,
                OnEnter: () => { if (!string.IsNullOrEmpty(input.Text)) tcs.TrySetResult(input.Text); });
        });
    }

    /// <summary>
    /// Shows a one-button error overlay; not async, so the null checks throw synchronously rather
    /// than faulting the returned task.
    /// </summary>
    public Task ShowErrorAsync(string title, string message)
    {
        ArgumentNullException.ThrowIfNull(title);
        ArgumentNullException.ThrowIfNull(message);

        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine($"[{title}] {message}");
            return Task.CompletedTask;
        }

        // The cancel result equals the OK result, so Escape, scrim click, Enter and OK all end the
        // dialog identically; the bool is dropped because the method returns plain Task.
        return ShowOverlayAsync<bool>(owner, true, tcs =>
        {
            var confirm = PrimaryButton(Strings.OkAction);
            confirm.Click += (_, _) => tcs.TrySetResult(true);

            var footer = SingleButtonFooter(confirm);

            return new DialogParts(
                BuildSurface(title, BodyText(message), footer),
                FocusTarget: confirm,
                OnEnter: () => tcs.TrySetResult(true));
        });
    }

    /// <summary>
    /// Lets the user choose one group from a list; returns the chosen group string, or null on
    /// cancel or with no window.
    /// </summary>
    public async Task<string?> ShowGroupPickerAsync(string title, string message, IReadOnlyList<string> groups)
    {
        ArgumentNullException.ThrowIfNull(title);
        ArgumentNullException.ThrowIfNull(message);
        ArgumentNullException.ThrowIfNull(groups);

        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine($"[{title}] {message}");
            return null;
        }

        return await ShowOverlayAsync<string?>(owner, null, tcs =>
        {
            // An empty group name is shown with the root label but keeps "" as its value, so
            // picking root returns "" while cancelling returns null. Example: groups "" and
            // "North" display as the root label and "North" and return "" or "North".
            var options = groups
                .Select(g => new GroupOption(g.Length == 0 ? Strings.RootGroupLabel : g, g))
                .ToList();

            var combo = new ComboBox
            {
                ItemsSource = options,
                PlaceholderText = Strings.SelectGroupPlaceholder,
                ItemTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<GroupOption?>(
                    (option, _) => new TextBlock { Text = option?.Display ?? string.Empty }),
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };

            var confirm = PrimaryButton(Strings.AddAction);
            confirm.IsEnabled = false;
            var cancel = SecondaryButton(Strings.Cancel);

            // Reads the underlying value of the current selection, or null when nothing is
            // selected.
            string? ResolveSelection() => (combo.SelectedItem as GroupOption)?.Value;

            // The combo starts with no selection (showing the placeholder), so Add stays disabled
            // until an item is chosen.
            combo.SelectionChanged += (_, _) =>
                confirm.IsEnabled = combo.SelectedItem is GroupOption;
            confirm.Click += (_, _) => tcs.TrySetResult(ResolveSelection());
            cancel.Click += (_, _) => tcs.TrySetResult(null);

            var body = new StackPanel { Spacing = 12 };
            body.Children.Add(BodyText(message));
            body.Children.Add(new StackPanel
            {
                Spacing = 4,
                Children =
                {
                    new TextBlock { Text = Strings.ServiceGroupFieldLabel, Classes = { "dialog-field-label" } },
                    combo,
                },
            });
            var footer = TwoButtonFooter(confirm, cancel);

            return new DialogParts(
                BuildSurface(title, body, footer),
                FocusTarget: combo,
                OnEnter: () =>
                {
                    // Enter is ignored until a group is selected, so it cannot return a null that
                    // would look like a cancel.
                    if (combo.SelectedItem is GroupOption) tcs.TrySetResult(ResolveSelection());
                });
        });
    }

    /// <summary>
    /// Shows the publisher picker view for a month and returns the keys it reports, or an empty
    /// list on cancel or with no window.
    /// </summary>
    public async Task<IReadOnlyList<string>> ShowPublisherPickerAsync(
        string monthLabel,
        IReadOnlyList<PublisherPickerItem> candidates)
    {
        ArgumentNullException.ThrowIfNull(monthLabel);
        ArgumentNullException.ThrowIfNull(candidates);

        // One empty list serves both as the no-window fallback and as the overlay's cancel result.
        IReadOnlyList<string> empty = Array.Empty<string>();

        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine($"[Dodaj pionierów pomocniczych] {monthLabel}");
            return empty;
        }

        return await ShowOverlayAsync<IReadOnlyList<string>>(owner, empty, tcs =>
        {
            var vm = new PublisherPickerViewModel(monthLabel, candidates);
            // The view model's Completed event supplies the result; TrySetResult ignores it if
            // Escape or a scrim click already ended the dialog.
            vm.Completed += (_, keys) => tcs.TrySetResult(keys);

            var view = new PublisherPickerView { DataContext = vm };

            // The view is both the surface and the key-handling target; Enter runs ConfirmCommand
            // only when CanExecute allows it, and that command is what raises Completed.
            return new DialogParts(view, view, () =>
            {
                if (vm.ConfirmCommand.CanExecute(null)) vm.ConfirmCommand.Execute(null);
            });
        });
    }

    /// <summary>
    /// Checks for an owner window and then hands off to AddPublisherDialog; a missing window is
    /// logged and reported as null, the same as a cancel.
    /// </summary>
    public async Task<AddPublisherDialogResult?> ShowAddPublisherAsync(AddPublisherDialogContext context)
    {
        ArgumentNullException.ThrowIfNull(context);

        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine("[Dodaj głosiciela] No owner window — treated as cancel.");
            return null;
        }

        return await AddPublisherDialog.ShowAsync(owner, context);
    }

    /// <summary>
    /// Owner check, then delegation to OutsiderDialog; null means cancelled or no window.
    /// </summary>
    public async Task<OutsiderDialogResult?> ShowOutsiderDialogAsync(OutsiderDialogContext context)
    {
        ArgumentNullException.ThrowIfNull(context);

        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine("[Osoby poza organizacją] No owner window — treated as cancel.");
            return null;
        }

        return await OutsiderDialog.ShowAsync(owner, context);
    }

    /// <summary>
    /// Owner check, then the outgoing-transfer flow of TransferDialog; null means cancelled or no
    /// window.
    /// </summary>
    public async Task<TransferDialogResult?> ShowTransferDialogAsync(TransferDialogContext context)
    {
        ArgumentNullException.ThrowIfNull(context);

        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine("[Transfer] No owner window — treated as cancel.");
            return null;
        }

        return await TransferDialog.ShowTransferAsync(owner, context);
    }

    /// <summary>
    /// Owner check, then delegation to RemovalDialog; null means cancelled or no window.
    /// </summary>
    public async Task<RemovalDialogResult?> ShowRemovalDialogAsync(RemovalDialogContext context)
    {
        ArgumentNullException.ThrowIfNull(context);

        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine("[Removal] No owner window — treated as cancel.");
            return null;
        }

        return await RemovalDialog.ShowAsync(owner, context);
    }

    /// <summary>
    /// Owner check, then the return flow of TransferDialog; null means cancelled or no window.
    /// </summary>
    public async Task<TransferReturnDialogResult?> ShowTransferReturnDialogAsync(TransferReturnDialogContext context)
    {
        ArgumentNullException.ThrowIfNull(context);

        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine("[Transfer] No owner window — treated as cancel.");
            return null;
        }

        return await TransferDialog.ShowReturnAsync(owner, context);
    }

    /// <summary>
    /// Shows the scan dialog for an existing session; null means cancelled or no window.
    /// </summary>
    public async Task<string?> ShowScanDialogAsync(
        CongregationDirectoryManager.Core.Features.Documents.Application.ScanSessionViewModel session)
    {
        ArgumentNullException.ThrowIfNull(session);

        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine("[Skanuj dokument] No owner window — treated as cancel.");
            // Without a window the session's own cancel command runs as well, so the session is
            // told of the cancel and not only the caller.
            session.CancelCommand.Execute(null);
            return null;
        }

        return await ScanDialog.ShowAsync(owner, session);
    }

    /// <summary>
    /// Owner check, then the export options dialog seeded with the initial options and header; null
    /// means cancelled or no window.
    /// </summary>
    public async Task<GroupListExportOptions?> ShowGroupListExportOptionsAsync(
        GroupListExportOptions initial,
        string congregationHeader)
    {
        ArgumentNullException.ThrowIfNull(initial);
        ArgumentNullException.ThrowIfNull(congregationHeader);

        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine("[Lista grup służby] No owner window — treated as cancel.");
            return null;
        }

        return await GroupListExportOptionsDialog.ShowAsync(owner, initial, congregationHeader);
    }

    /// <summary>
    /// Multi-select picker for document files; results follow the same local-path filtering as the
    /// other multi-file pickers.
    /// </summary>
    public async Task<IReadOnlyList<string>> OpenDocumentFilesAsync(string title)
    {
        ArgumentNullException.ThrowIfNull(title);

        var owner = ResolveOwner();
        if (owner is null) return [];

        // Each entry of SupportedDocumentFormats.Extensions gets a "*." prefix, so an entry "pdf"
        // becomes the pattern "*.pdf".
        var exts = CongregationDirectoryManager.Core.Features.Documents.Domain.SupportedDocumentFormats
            .Extensions
            .Select(e => $"*.{e}")
            .ToArray();

        var provider = owner.StorageProvider;
        var options = new FilePickerOpenOptions
        {
            Title = title,
            AllowMultiple = true,
            FileTypeFilter =
            [
                new FilePickerFileType(Strings.DocumentFilesFilterName)
                {
                    // The second filter matches every file, so the document filter is only the
                    // initial choice and users may still pick other types.
                    Patterns = exts,
                },
                new FilePickerFileType(Strings.AllFilesFilterName)
                {
                    Patterns = ["*.*"],
                },
            ],
        };

        var result = await provider.OpenFilePickerAsync(options);
        return result
            .Select(f => f.TryGetLocalPath())
            .Where(p => !string.IsNullOrEmpty(p))
            .Select(p => p!)
            .ToList();
    }

    /// <summary>
    /// Owner check, then AddDocumentDialog driven by the given view model; returns its list of new
    /// documents, or null on cancel or with no window.
    /// </summary>
    public async Task<IReadOnlyList<CongregationDirectoryManager.Core.Features.Documents.Domain.NewDocument>?>
        ShowAddDocumentAsync(CongregationDirectoryManager.Core.Features.Documents.Application.AddDocumentViewModel viewModel)
    {
        ArgumentNullException.ThrowIfNull(viewModel);

        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine("[Dokumenty] No owner window — treated as cancel.");
            return null;
        }

        return await AddDocumentDialog.ShowAsync(owner, viewModel);
    }

    /// <summary>
    /// Opens a file with its OS-associated application; a blank or missing path is a no-op and
    /// launch failures are swallowed.
    /// </summary>
    public void OpenFile(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return;
        try
        {
            var psi = new ProcessStartInfo { FileName = path, UseShellExecute = true };
            using var proc = Process.Start(psi);
        }
        catch
        {
            // No compositor / OS association missing — drop silently.
        }
    }

    /// <summary>
    /// Asks explorer.exe to open the containing folder with the file selected; the path is wrapped
    /// in quotes so spaces survive. A blank or missing path is a no-op, and failure to start
    /// explorer is swallowed.
    /// </summary>
    public void RevealFile(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return;
        try
        {
            var psi = new ProcessStartInfo("explorer.exe", $"/select,\"{path}\"")
            {
                UseShellExecute = true,
            };
            using var proc = Process.Start(psi);
        }
        catch
        {
            // No Explorer shell (headless tests, broken sandbox) — drop silently.
        }
    }

    /// <summary>
    /// Returns the main window used as parent for pickers and overlays, or null when the app has no
    /// classic desktop lifetime or no MainWindow set yet.
    /// </summary>
    private static Window? ResolveOwner() =>
        (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

    /// <summary>
    /// Surface is placed over the scrim; FocusTarget gets initial focus and the Escape/Enter
    /// handler, falling back to Surface when null; a null OnEnter leaves Enter with no dialog-level
    /// action.
    /// </summary>
    internal sealed record DialogParts(Control Surface, Control? FocusTarget = null, Action? OnEnter = null);

    /// <summary>
    /// Pairs the text shown in the combo with the raw group value that is returned.
    /// </summary>
    private sealed record GroupOption(string Display, string Value);

    /// <summary>
    /// Stacks title, body and footer with 16 spacing inside a border carrying the dialog-surface
    /// style class; the footer is wrapped in its own styled band.
    /// </summary>
    internal static Border BuildSurface(string title, Control body, Control footer)
    {
        return new Border
        {
            Classes = { "dialog-surface" },
            Child = new StackPanel
            {
                Spacing = 16,
                Children =
                {
                    new TextBlock { Text = title, Classes = { "dialog-title" } },
                    body,
                    FooterBand(footer),
                },
            },
        };
    }

    internal static Border FooterBand(Control footer) =>
        new() { Classes = { "dialog-footer" }, Child = footer };

    internal static TextBlock BodyText(string message) =>
        new() { Text = message, Classes = { "dialog-body" } };

    /// <summary>
    /// Accent-styled, stretched button marked IsDefault, used for each dialog's affirmative action.
    /// </summary>
    internal static Button PrimaryButton(string content) =>
        new()
        {
            Content = content,
            Classes = { "accent" },
            IsDefault = true,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Center,
        };

    /// <summary>
    /// Stretched button marked IsCancel, used for each dialog's dismiss action.
    /// </summary>
    internal static Button SecondaryButton(string content) =>
        new()
        {
            Content = content,
            IsCancel = true,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Center,
        };

    /// <summary>
    /// Stretched button with neither the default nor the cancel role, for lists of equal choices.
    /// </summary>
    internal static Button StretchButton(string content) =>
        new()
        {
            Content = content,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Center,
        };

    /// <summary>
    /// Places two controls in equal star-sized columns 8 apart, primary on the left and secondary
    /// on the right.
    /// </summary>
    internal static Control TwoButtonFooter(Control primary, Control secondary)
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            ColumnSpacing = 8,
        };
        Grid.SetColumn(primary, 0);
        Grid.SetColumn(secondary, 1);
        grid.Children.Add(primary);
        grid.Children.Add(secondary);
        return grid;
    }

    private static Control SingleButtonFooter(Control button)
    {
        // Overrides the Stretch alignment PrimaryButton sets, so a lone button hugs the right edge
        // instead of filling the footer.
        button.HorizontalAlignment = HorizontalAlignment.Right;
        return button;
    }

    /// <summary>
    /// Yes/No overlay returning true for Yes or Enter and false for No, Escape or a scrim click;
    /// with no window it logs the prompt and returns true, so the caller proceeds.
    /// </summary>
    public async Task<bool> ShowConfirmAsync(string title, string message)
    {
        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine($"[{title}] {message}");
            return true;
        }

        return await ShowOverlayAsync<bool>(owner, false, tcs =>
        {
            var confirm = PrimaryButton(Strings.YesAction);
            var cancel = SecondaryButton(Strings.NoAction);

            confirm.Click += (_, _) => tcs.TrySetResult(true);
            cancel.Click += (_, _) => tcs.TrySetResult(false);

            var footer = TwoButtonFooter(confirm, cancel);

            return new DialogParts(
                BuildSurface(title, BodyText(message), footer),
                FocusTarget: confirm,
                OnEnter: () => tcs.TrySetResult(true));
        });
    }

    /// <summary>
    /// Confirmation with a danger-styled confirm button and caller-supplied labels; dismissal gives
    /// false, while a missing window is logged and returns true.
    /// </summary>
    public async Task<bool> ShowDestructiveConfirmAsync(
        string title, string message, string confirmLabel, string cancelLabel)
    {
        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine($"[{title}] {message}");
            return true;
        }

        return await ShowOverlayAsync<bool>(owner, false, tcs =>
        {
            // Built by hand rather than with PrimaryButton, so it gets the danger class and no
            // IsDefault role.
            var confirm = new Button
            {
                Content = confirmLabel,
                Classes = { "danger" },
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };
            var cancel = SecondaryButton(cancelLabel);
            confirm.Click += (_, _) => tcs.TrySetResult(true);
            cancel.Click += (_, _) => tcs.TrySetResult(false);

            var footer = TwoButtonFooter(confirm, cancel);

            // No OnEnter: dismissing with Enter would auto-confirm the destructive action.
            return new DialogParts(BuildSurface(title, BodyText(message), footer), FocusTarget: cancel, OnEnter: null);
        });
    }

    /// <summary>
    /// Asks for a new service year; returns the accepted year, or null on cancel or with no window.
    /// isFirstYear only switches the explanatory note.
    /// </summary>
    public async Task<int?> ShowNewServiceYearAsync(bool isFirstYear, IReadOnlySet<int> existing)
    {
        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine($"[{Strings.NewServiceYearAction}] No owner window — treated as cancel.");
            return null;
        }

        return await ShowOverlayAsync<int?>(owner, null, tcs =>
        {
            var input = new TextBox
            {
                Watermark = Strings.ServiceYearPlaceholderExample,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };

            var hint = new TextBlock { Classes = { "dialog-field-hint" } };
            var note = new TextBlock
            {
                Classes = { "dialog-field-hint" },
                Text = isFirstYear
                    ? Strings.FirstServiceYearNote
                    : Strings.NewServiceYearCarryForwardNote,
            };

            var confirm = PrimaryButton(Strings.CreateAction);
            confirm.IsEnabled = false;
            var cancel = SecondaryButton(Strings.Cancel);

            // Re-evaluate validity on every keystroke and refresh the inline hint in one
            // pass so CanExecute and the visible error text can never drift apart.
            int? UpdateState()
            {
                // NumberStyles.None accepts digits only, so " 2025", "+2025" or "2,025" fail. Both
                // bounds are exclusive, so 2000 and 2100 are rejected and only 2001–2099 not
                // already in existing pass.
                var ok = int.TryParse(input.Text, System.Globalization.NumberStyles.None,
                    System.Globalization.CultureInfo.InvariantCulture, out var year)
                    && year > 2000 && year < 2100 && !existing.Contains(year);
                // The Create button follows validity directly, so it is enabled only for an
                // acceptable year.
                confirm.IsEnabled = ok;

                // Blank input hides the hint entirely rather than showing an error.
                if (string.IsNullOrWhiteSpace(input.Text))
                {
                    hint.Text = "";
                    hint.IsVisible = false;
                }
                else if (int.TryParse(input.Text, System.Globalization.NumberStyles.None,
                    System.Globalization.CultureInfo.InvariantCulture, out var typed)
                    && existing.Contains(typed))
                {
                    // A year already in existing gets the danger-styled duplicate message; this
                    // branch is checked before the valid branch because such a year is never ok.
                    hint.Text = string.Format(Strings.ServiceYearAlreadyExistsFormat, typed);
                    hint.Classes.Set("danger", true);
                    hint.IsVisible = true;
                }
                else if (ok)
                {
                    // For a valid year the hint shows the span it covers: typing 2025 formats the
                    // message with 2024 and 2025.
                    hint.Text = string.Format(Strings.ServiceYearRangeHintFormat, year - 1, year);
                    hint.Classes.Set("danger", false);
                    hint.IsVisible = true;
                }
                else
                {
                    // Other invalid input, such as "1999" or "abc", hides the hint and leaves only
                    // the disabled button.
                    hint.IsVisible = false;
                }

                // The parsed year is returned only when valid, so callers can pattern-match on a
                // non-null result.
                return ok ? year : null;
            }

            // UpdateState runs on each text change, so button and hint never lag behind the input.
            input.GetObservable(TextBox.TextProperty).Subscribe(new Avalonia.Reactive.AnonymousObserver<string?>(_ => UpdateState()));
            // Click and Enter validate again and ignore the action unless the current text is an
            // acceptable year.
            confirm.Click += (_, _) => { if (UpdateState() is { } y) tcs.TrySetResult(y); };
            cancel.Click += (_, _) => tcs.TrySetResult(null);

            var body = new StackPanel { Spacing = 12 };
            body.Children.Add(new StackPanel
            {
                Spacing = 4,
                Children =
                {
                    new TextBlock { Text = Strings.ServiceYearFieldLabel, Classes = { "dialog-field-label" } },
                    input,
                    hint,
                },
            });
            body.Children.Add(note);

            var footer = TwoButtonFooter(confirm, cancel);

            // The title comes from Strings.NewServiceYearAction rather than a parameter, matching
            // the no-window log line.
            return new DialogParts(
                BuildSurface(Strings.NewServiceYearAction, body, footer),
                FocusTarget: input,
                OnEnter: () => { if (UpdateState() is { } y) tcs.TrySetResult(y); });
        });
    }

    /// <summary>
    /// Deletion gate that returns true only after the user types text matching expectedConfirmText
    /// and confirms; everything else returns false.
    /// </summary>
    public async Task<bool> ShowTypeToConfirmDeleteAsync(
        string title, string message, string expectedConfirmText)
    {
        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine($"[{title}] {message}");
            // With no window this returns false, so nothing is deleted without an on-screen
            // confirmation.
            return false;
        }

        return await ShowOverlayAsync<bool>(owner, false, tcs =>
        {
            var input = new TextBox
            {
                Watermark = expectedConfirmText,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
            // The danger button is default but starts disabled; the text observer enables it only
            // while Confirmed() holds.
            var confirm = new Button
            {
                Content = Strings.DeletePermanentlyAction,
                Classes = { "danger" },
                IsDefault = true,
                IsEnabled = false,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Center,
            };
            var cancel = SecondaryButton(Strings.Cancel);

            // Re-check the typed text on every keystroke and on click.
            bool Confirmed() => TypeToConfirmMatcher.IsExactMatch(input.Text, expectedConfirmText);

            // Recomputes the button's enabled state on each text change using
            // TypeToConfirmMatcher.
            input.GetObservable(TextBox.TextProperty).Subscribe(
                new Avalonia.Reactive.AnonymousObserver<string?>(_ => confirm.IsEnabled = Confirmed()));
            // Click and Enter run the same check again, so a stale enabled state cannot confirm
            // mismatched text.
            confirm.Click += (_, _) => { if (Confirmed()) tcs.TrySetResult(true); };
            cancel.Click += (_, _) => tcs.TrySetResult(false);

            var body = new StackPanel { Spacing = 12 };
            body.Children.Add(BodyText(message));
            body.Children.Add(new StackPanel
            {
                Spacing = 4,
                Children =
                {
                    new TextBlock
                    {
                        // The label embeds the expected text so the user can see exactly what to
                        // type.
                        Text = string.Format(Strings.TypeToConfirmFormat, expectedConfirmText),
                        Classes = { "dialog-field-label" },
                    },
                    input,
                },
            });
            var footer = TwoButtonFooter(confirm, cancel);

            return new DialogParts(
                BuildSurface(title, body, footer),
                FocusTarget: input,
                OnEnter: () => { if (Confirmed()) tcs.TrySetResult(true); });
        });
    }

    /// <summary>
    /// Offers update actions and returns the chosen UpdatePromptChoice; no window, Escape and scrim
    /// clicks all mean RemindLater.
    /// </summary>
    public async Task<UpdatePromptChoice> ShowUpdatePromptAsync(string title, string message, bool offerSkip)
    {
        var owner = ResolveOwner();
        if (owner is null)
        {
            // No presentation target — treat as "remind later" so the app continues.
            Console.Error.WriteLine($"[{title}] {message} → defer");
            return UpdatePromptChoice.RemindLater;
        }

        return await ShowOverlayAsync<UpdatePromptChoice>(owner, UpdatePromptChoice.RemindLater, tcs =>
        {
            var installNow = PrimaryButton(Strings.InstallNowAndRestartAction);
            // Secondary choices use StretchButton, so none of them claims the cancel role.
            var installOnExit = StretchButton(Strings.InstallOnExitAction);
            var remindLater = StretchButton(Strings.RemindLaterAction);

            installNow.Click += (_, _) => tcs.TrySetResult(UpdatePromptChoice.ApplyNow);
            installOnExit.Click += (_, _) => tcs.TrySetResult(UpdatePromptChoice.ApplyOnExit);
            remindLater.Click += (_, _) => tcs.TrySetResult(UpdatePromptChoice.RemindLater);

            var actions = new StackPanel { Spacing = 8 };
            actions.Children.Add(installNow);
            actions.Children.Add(installOnExit);
            actions.Children.Add(remindLater);

            // The skip-version button is added only when offerSkip is true; otherwise SkipVersion
            // can never be returned.
            if (offerSkip)
            {
                var skip = StretchButton(Strings.SkipVersionAction);
                skip.Click += (_, _) => tcs.TrySetResult(UpdatePromptChoice.SkipVersion);
                actions.Children.Add(skip);
            }

            // The vertical action stack goes in the footer slot, so the footer band wraps all
            // buttons; Enter is treated as Install now.
            return new DialogParts(
                BuildSurface(title, BodyText(message), actions),
                FocusTarget: installNow,
                OnEnter: () => tcs.TrySetResult(UpdatePromptChoice.ApplyNow));
        });
    }

    /// <summary>
    /// Runs the caller's work while a progress overlay covers the window and returns the work's
    /// result. The overlay offers no Escape or scrim dismissal, so it ends only when the work
    /// completes or throws.
    /// </summary>
    public async Task<T> ShowWithProgressAsync<T>(
        string title,
        Func<IProgress<int>, Task<T>> work)
    {
        ArgumentNullException.ThrowIfNull(title);
        ArgumentNullException.ThrowIfNull(work);

        var owner = ResolveOwner();
        if (owner is null)
        {
            Console.Error.WriteLine($"[{title}] — running work without UI");
            // Without a window the work still runs, and its progress reports simply go nowhere.
            return await work(new Progress<int>());
        }

        var scrim = new Border { Classes = { "dialog-scrim" } };

        var bar = new ProgressBar
        {
            Minimum = 0,
            Maximum = 100,
            Height = 24,
            Width = 360,
        };
        // Sizes the scrim to the window; it is called once now and again on every bounds change.
        void UpdateBounds(Rect bounds)
        {
            scrim.Width = bounds.Width;
            scrim.Height = bounds.Height;
        }
        UpdateBounds(owner.Bounds);

        var sub = owner.GetObservable(Visual.BoundsProperty).Subscribe(new Avalonia.Reactive.AnonymousObserver<Rect>(UpdateBounds));

        // Progress<T> captures the SynchronizationContext present at construction and posts
        // reports to it, so work on another thread can still update the bar. Values are clamped:
        // 150 shows 100 and -3 shows 0.
        var progress = new Progress<int>(percent => bar.Value = Math.Clamp(percent, 0, 100));

        var overlay = new Grid
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Children =
            {
                scrim,
                new Border
                {
                    Classes = { "dialog-surface" },
                    Child = new StackPanel
                    {
                        Spacing = 16,
                        Children =
                        {
                            new TextBlock { Text = title, Classes = { "dialog-title" } },
                            bar,
                            new TextBlock
                            {
                                Text = Strings.PercentCaption, Classes = { "dialog-body" },
                                HorizontalAlignment = HorizontalAlignment.Center,
                            },
                        },
                    },
                },
            },
        };

        // If the content is not a Control it cannot be re-parented into the host grid, so the work
        // runs without the overlay being shown.
        if (owner.Content is not Control originalContent)
        {
            Console.Error.WriteLine($"[{title}] — host content is not a Control; running work without dialog");
            return await work(progress);
        }

        // A single star row puts both children in one cell; the overlay is added second, so it is
        // drawn on top of the original content.
        var host = new Grid { RowDefinitions = RowDefinitions.Parse("*") };
        // The host is set as content first, detaching originalContent from the window before it is
        // added to the grid, because a control can have only one parent.
        owner.Content = host;
        host.Children.Add(originalContent);
        host.Children.Add(overlay);

        try
        {
            // Task.Yield hands control back to the dispatcher once before the work starts, so the
            // caller receives an incomplete task and the swapped content can be processed first.
            await Task.Yield();
            // Exceptions from the work propagate to the caller after the finally block has
            // restored the window.
            return await work(progress);
        }
        finally
        {
            // Teardown mirrors setup: the content is removed from the grid before it is reassigned
            // to the window, and the bounds subscription is then released.
            host.Children.Remove(originalContent);
            owner.Content = originalContent;
            sub.Dispose();
        }
    }

    // The host window's content is swapped for a grid carrying a full-bleed scrim and
    // the dialog surface; the original content is restored once the dialog completes.
    internal static async Task<T> ShowOverlayAsync<T>(
        Window owner,
        T cancelResult,
        Func<TaskCompletionSource<T>, DialogParts> buildDialog)
    {
        var scrim = new Border { Classes = { "dialog-scrim" } };

        // RunContinuationsAsynchronously keeps TrySetResult, called from click and key handlers,
        // from running the teardown below inline while the handler's own event is still being
        // dispatched.
        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The dialog is built first so its button handlers capture this tcs; none of them can fire
        // before the overlay is attached.
        var parts = buildDialog(tcs);

        void UpdateBounds(Rect bounds)
        {
            scrim.Width = bounds.Width;
            scrim.Height = bounds.Height;
        }
        UpdateBounds(owner.Bounds);

        // Keeps the scrim matched to the window while the dialog is open; disposed on every exit
        // path.
        var boundsSubscription = owner.GetObservable(Visual.BoundsProperty).Subscribe(new Avalonia.Reactive.AnonymousObserver<Rect>(UpdateBounds));

        // The grid is centred and the scrim is sized explicitly to the window, so the scrim covers
        // the whole window while the surface sits centred above it in the same cell.
        var overlay = new Grid
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Children =
            {
                scrim,
                parts.Surface,
            },
        };

        // In this case the parts already built are discarded: nothing is shown and the caller gets
        // cancelResult straight away.
        if (owner.Content is not Control originalContent)
        {
            Console.Error.WriteLine($"[{owner.Title}] — host content is not a Control; continuing without modal dialog");
            boundsSubscription.Dispose();
            return cancelResult;
        }

        // Same single-cell layout and same ordering as in ShowWithProgressAsync, for the same
        // single-parent reason.
        var host = new Grid { RowDefinitions = RowDefinitions.Parse("*") };
        owner.Content = host;
        host.Children.Add(originalContent);
        host.Children.Add(overlay);

        void OnPressed(object? _, PointerPressedEventArgs e)
        {
            // Only presses whose source is the scrim itself cancel; presses on the surface or its
            // children have another source and pass through.
            if (ReferenceEquals(e.Source, scrim)) tcs.TrySetResult(cancelResult);
        }

        // A tunnel handler on the host sees each press before any child control can handle it, so
        // scrim clicks are caught reliably.
        host.AddHandler(InputElement.PointerPressedEvent, OnPressed, RoutingStrategies.Tunnel);

        // Keys are watched on the focus target when one is given, otherwise on the whole surface.
        var inputHost = parts.FocusTarget ?? parts.Surface;
        void OnKeyDown(object? _, KeyEventArgs e)
        {
            // Escape always cancels, even when OnEnter is null; TrySetResult ignores repeats after
            // the first result.
            if (e.Key == Key.Escape)
            {
                tcs.TrySetResult(cancelResult);
                e.Handled = true;
            }
            else if (e.Key == Key.Enter && parts.OnEnter is not null)
            {
                // OnEnter decides whether Enter completes the dialog; marking the event handled
                // stops it from travelling further up the tree.
                parts.OnEnter();
                e.Handled = true;
            }
        }

        // As a bubble handler it sees keys from the target and its descendants only, so keys
        // pressed while focus is elsewhere are not handled here.
        inputHost.AddHandler(InputElement.KeyDownEvent, OnKeyDown, RoutingStrategies.Bubble);
        // Focus is posted at Loaded priority so it runs after the overlay has been attached and
        // laid out, not while the new content is still being set up.
        Dispatcher.UIThread.Post(() => inputHost.Focus(), DispatcherPriority.Loaded);

        // Yields once to the dispatcher before waiting, so the caller gets an incomplete task even
        // if a result were already set.
        await Task.Yield();

        try
        {
            // Completes with whichever result arrived first: a button, Enter, Escape or a scrim
            // press.
            return await tcs.Task;
        }
        finally
        {
            // Handlers are detached and the original content restored once the result arrives,
            // leaving the window as it was before the dialog.
            host.RemoveHandler(InputElement.PointerPressedEvent, OnPressed);
            inputHost.RemoveHandler(InputElement.KeyDownEvent, OnKeyDown);
            host.Children.Remove(originalContent);
            owner.Content = originalContent;
            boundsSubscription.Dispose();
        }
    }
}
