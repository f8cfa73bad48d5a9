/*
 * Runs a three-step import of filled outsider PDF sheets. Picking files fills the file list and
 * enables Next. Next scans the files into a session, asking for a PDF password whenever the scan
 * needs one, then builds the preview and moves to step 2. Import commits that same session, writes
 * the result note, moves to step 3 and calls the callback. Step, the file list and the session are
 * shared state; Reset clears them all so the wizard can be reused.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>
/// Import of filled outsider sheets: step 1 picks the PDF files, step 2 shows what each matched
/// row would change (nothing is written yet), step 3 reports the commit. A password-protected
/// sheet asks for its password; <c>onImported</c> runs after a commit.
/// </summary>
public sealed partial class OutsidersImportWizardViewModel : ObservableObject
{
    private readonly IOutsiderImportService _importService;
    private readonly IDialogService _dialogService;
    private readonly Action _onImported;
    /// <summary>
    /// Holds the files from the last non-empty pick. It is a plain field, so every change to it
    /// must be followed by a manual NextCommand.NotifyCanExecuteChanged call.
    /// </summary>
    private IReadOnlyList<string> _files = [];
    /// <summary>
    /// Created by Next and read by Import. Commit always receives the exact session the user
    /// previewed, and is never given a fresh scan.
    /// </summary>
    private OutsiderImportSession? _session;

    public OutsidersImportWizardViewModel(
        IOutsiderImportService importService, IDialogService dialogService, Action onImported)
    {
        ArgumentNullException.ThrowIfNull(importService);
        ArgumentNullException.ThrowIfNull(dialogService);
        ArgumentNullException.ThrowIfNull(onImported);
        _importService = importService;
        _dialogService = dialogService;
        _onImported = onImported;
    }

    public event EventHandler? WizardCloseRequested;

    /// <summary>
    /// Each change re-raises the step flags and Title, and re-checks Next and Import, whose guards
    /// both depend on Step.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFileStep), nameof(IsPreviewStep), nameof(IsResultStep), nameof(Title))]
    [NotifyCanExecuteChangedFor(nameof(NextCommand), nameof(ImportCommand))]
    public partial int Step { get; set; } = 1;

    public bool IsFileStep => Step == 1;

    public bool IsPreviewStep => Step == 2;

    public bool IsResultStep => Step == 3;

    public string Title => Step switch
    {
        1 => Strings.Outsiders,
        2 => Strings.ImportWizardStepSummaryTitle,
        _ => Strings.ImportWizardResultTitle,
    };

    [ObservableProperty]
    public partial string SelectedFilesDisplay { get; set; } = "";

    [ObservableProperty]
    public partial string PreviewSummary { get; set; } = "";

    [ObservableProperty]
    public partial IReadOnlyList<OutsiderProjectedRow> PreviewRows { get; set; } = [];

    [ObservableProperty]
    public partial string ResultNote { get; set; } = "";

    /// <summary>
    /// Clears every field. The last line is needed: setting Step to 1 re-checks Next before _files
    /// is emptied, and does nothing at all when Step is already 1.
    /// </summary>
    public void Reset()
    {
        Step = 1;
        _files = [];
        _session = null;
        SelectedFilesDisplay = "";
        PreviewSummary = "";
        PreviewRows = [];
        ResultNote = "";
        NextCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand]
    private async Task PickFiles()
    {
        var files = await _dialogService.OpenS21PdfFilesAsync(Strings.PdfFilesLabel);
        // An empty result, such as a cancelled picker, keeps the earlier selection unchanged.
        if (files.Count == 0) return;
        _files = files;
        SelectedFilesDisplay = string.Join(Environment.NewLine, files);
        NextCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Next is enabled only on the first step and only once at least one file has been picked.
    /// </summary>
    private bool CanGoNext() => Step == 1 && _files.Count > 0;

    /// <summary>Reads the sheets (asking for a password while one is needed) and previews the changes.</summary>
    [RelayCommand(CanExecute = nameof(CanGoNext))]
    private async Task Next()
    {
        // Starts as null, so the first scan runs without a password.
        string? password = null;
        try
        {
            // Each time the scan throws the password exception, the user is asked and the scan is
            // retried. The loop ends only on a successful scan or an empty answer.
            while (true)
            {
                try
                {
                    _session = (await _importService.ScanAsync(_files, password)).Session;
                    break;
                }
                catch (OutsiderPdfPasswordRequiredException ex)
                {
                    password = await _dialogService.ShowPasswordPromptAsync(Strings.PasswordFieldLabel,
                        $"{Strings.PasswordToOpenPdfPlaceholder}: {System.IO.Path.GetFileName(ex.FilePath)}");
                    // An empty or cancelled answer quits silently and stays on step 1. The error
                    // dialog is not shown.
                    if (string.IsNullOrEmpty(password)) return;
                }
            }
            var projection = _importService.Project(_session);
            PreviewRows = projection.Rows;
            // Matched rows are the total minus the unmatched ones. For example, 10 rows with 3
            // unmatched shows 7 of 10, followed by the number of fields that would be saved.
            PreviewSummary = string.Format(Strings.MatchedCountFormat, projection.Rows.Count - projection.Unmatched,
                projection.Rows.Count) + " · " + string.Format(Strings.FieldsToSaveFormat, projection.FieldsChanged);
            // Moving to step 2 disables Next and enables Import, now that _session is set.
            Step = 2;
        }
        catch (Exception ex)
        {
            // Any other failure from the scan or the projection is shown as an error, and the
            // wizard stays on step 1.
            await _dialogService.ShowErrorAsync(Strings.ImportErrorTitle, string.Format(Strings.ImportErrorMessageFormat, ex.Message));
        }
    }

    /// <summary>
    /// Keeps the files and the session. Next scans again, replacing the session before Import can
    /// run.
    /// </summary>
    [RelayCommand]
    private void Back() => Step = 1;

    private bool CanImport() => Step == 2 && _session is not null;

    [RelayCommand(CanExecute = nameof(CanImport))]
    private void Import()
    {
        // The null-forgiving operator rests on CanImport, which requires a session before this
        // command can run.
        var summary = _importService.Commit(_session!);
        // The failures count is appended only when at least one row failed.
        ResultNote = $"{Strings.RowsCountLabel}: {summary.RowsWritten} · "
            + string.Format(Strings.ChangedFieldsCountFormat, summary.FieldsChanged)
            + $" · {Strings.SkippedRowsLabel}: {summary.Unmatched}"
            + (summary.Failures.Count > 0 ? string.Format(Strings.FailuresCountFormat, summary.Failures.Count) : "");
        Step = 3;
        // The callback runs only after the result step is shown, so the caller reacts to a
        // finished commit.
        _onImported();
    }

    /// <summary>
    /// Only raises the close event. The hosting view decides how the panel is closed.
    /// </summary>
    [RelayCommand]
    private void Close() => WizardCloseRequested?.Invoke(this, EventArgs.Empty);
}
