/*
 * A three-step backup wizard: step 1 collects a destination, an optional password and whether to
 * include document files; NextCommand runs the backup service while step 2 is shown; step 3 shows
 * the outcome. Reset clears every option and result and reads the document count and store size
 * that feed the checkbox label and the large-backup warning. Reset, Next and Cancel share one
 * cancellation source. Close only raises WizardCloseRequested and leaves closing to the listener.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

public sealed partial class BackupWizardViewModel : ObservableObject
{
    /// <summary>
    /// 500 MiB, which is 524,288,000 bytes. The warning shows only when the store is strictly
    /// larger than this.
    /// </summary>
    private const long LargeBackupWarningThresholdBytes = 500L * 1024 * 1024;
    private readonly IDatabaseBackupService _backupService;
    private readonly IDialogService _dialogService;
    private readonly IDocumentService _documentService;
    /// <summary>
    /// Created at the start of each NextAsync run. Cancel signals it, and Reset cancels and
    /// disposes it.
    /// </summary>
    private CancellationTokenSource? _backupCts;
    /// <summary>
    /// Read in Reset. It is not observable, so ShowLargeEncryptedWarning is re-evaluated only when
    /// IncludeDocumentFiles or ProtectWithPassword changes.
    /// </summary>
    private long _documentStoreBytes;

    public BackupWizardViewModel(
        IDatabaseBackupService backupService,
        IDialogService dialogService,
        IDocumentService documentService)
    {
        ArgumentNullException.ThrowIfNull(backupService);
        ArgumentNullException.ThrowIfNull(dialogService);
        ArgumentNullException.ThrowIfNull(documentService);

        _backupService = backupService;
        _dialogService = dialogService;
        _documentService = documentService;
    }

    public event EventHandler? WizardCloseRequested;

    /// <summary>
    /// Step 1 is options, 2 is progress and 3 is result. NextCommand is re-checked on every change
    /// because CanExecuteNext requires step 1, which stops a second backup from starting while one
    /// runs.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsStepOptions))]
    [NotifyPropertyChangedFor(nameof(IsStepProgress))]
    [NotifyPropertyChangedFor(nameof(IsStepResult))]
    [NotifyPropertyChangedFor(nameof(IsBackupCancelBlocked))]
    [NotifyPropertyChangedFor(nameof(StepTitle))]
    [NotifyCanExecuteChangedFor(nameof(NextCommand))]
    private int _step = 1;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(NextCommand))]
    private string _destination = string.Empty;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(NextCommand))]
    [NotifyPropertyChangedFor(nameof(ShowLargeEncryptedWarning))]
    private bool _protectWithPassword;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(NextCommand))]
    private string _password = string.Empty;

    [ObservableProperty]
    private bool _revealPassword;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowDocumentFilesUncheckedHint))]
    [NotifyPropertyChangedFor(nameof(ShowLargeEncryptedWarning))]
    private bool _includeDocumentFiles = true;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IncludeDocumentFilesLabel))]
    private string _documentFilesSummary = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ResultRows))]
    [NotifyPropertyChangedFor(nameof(ResultPath))]
    [NotifyPropertyChangedFor(nameof(ResultDocumentFilesText))]
    [NotifyPropertyChangedFor(nameof(ResultText))]
    private BackupResult? _result;

    /// <summary>
    /// These flags are set from the options when a backup succeeds, so the result step reports the
    /// settings that were actually used.
    /// </summary>
    [ObservableProperty]
    private bool _resultEncrypted;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ResultDocumentFilesText))]
    private bool _resultIncludedFiles;

    public string IncludeDocumentFilesLabel =>
        string.Format(Strings.IncludeDocumentFilesCheckboxFormat, DocumentFilesSummary);

    public bool ShowDocumentFilesUncheckedHint => !IncludeDocumentFiles;

    public bool ShowLargeEncryptedWarning =>
        IncludeDocumentFiles
        && ProtectWithPassword
        && _documentStoreBytes > LargeBackupWarningThresholdBytes;

    public int ResultRows => Result?.TotalRows ?? 0;

    public string ResultPath => Result?.Path ?? string.Empty;

    public string ResultEncryptionText =>
        ResultEncrypted ? Strings.AesGcmEncryptedLabel : Strings.NoneWord;

    public string ResultDocumentFilesText
    {
        get
        {
            // For example, 12 files totalling 3,000,000 bytes fill the format with 12 and "3 MB".
            // When files were excluded, the count is not shown.
            if (!ResultIncludedFiles)
            {
                return Strings.DocumentFilesSkipped;
            }

            return string.Format(
                Strings.DocumentFilesResultFormat,
                Result?.DocumentFileCount ?? 0,
                FormatBytes(Result?.DocumentFileBytes ?? 0));
        }
    }

    /// <summary>The result step's text: where the backup went, its rows, its protection and its files.</summary>
    public string ResultText => Result is null
        ? string.Empty
        : $"{ResultPath}\n{ResultRows} wierszy · {Strings.EncryptionLabel}: {ResultEncryptionText}\n{ResultDocumentFilesText}";

    public bool IsStepOptions => Step == 1;

    public bool IsStepProgress => Step == 2;

    public bool IsStepResult => Step == 3;

    public bool IsBackupCancelBlocked => Step == 2;

    public string StepTitle => Step switch
    {
        1 => Strings.BackupStepOptionsTitle,
        2 => Strings.CreatingBackupTitle,
        3 => Strings.BackupCreatedTitle,
        _ => string.Empty,
    };

    public void Reset()
    {
        // Any running backup is signalled before the wizard state is cleared.
        _backupCts?.Cancel();
        _backupCts?.Dispose();
        _backupCts = null;

        Step = 1;
        Destination = string.Empty;
        ProtectWithPassword = false;
        Password = string.Empty;
        RevealPassword = false;
        IncludeDocumentFiles = true;
        Result = null;
        ResultEncrypted = false;
        ResultIncludedFiles = false;

        // Only non-deleted documents that have an original file are counted. Both values are read
        // synchronously each time Reset runs.
        var docRows = _documentService
            .List(new DocumentListQuery(IncludeDeleted: false))
            .Count(d => d.HasOriginal);
        _documentStoreBytes = _documentService.StoreSizeBytes();
        DocumentFilesSummary = string.Format(
            Strings.DocumentFilesSummaryFormat,
            docRows,
            PolishFilesWord(docRows),
            FormatBytes(_documentStoreBytes));
    }

    /// <summary>
    /// Blank or whitespace destinations are rejected. With protection on, an empty password
    /// disables Next, but a password made only of spaces is accepted.
    /// </summary>
    private bool CanExecuteNext() =>
        Step == 1
        && !string.IsNullOrWhiteSpace(Destination)
        && (!ProtectWithPassword || !string.IsNullOrEmpty(Password));

    [RelayCommand]
    private async Task BrowseAsync()
    {
        // The suggested file name uses the local date. A null path leaves the current Destination
        // unchanged.
        var path = await _dialogService.SaveFileAsync(
            Strings.BackupStepOptionsTitle,
            $"kopia-{DateTime.Now:yyyy-MM-dd}.cdmbak",
            "cdmbak",
            Strings.BackupFileFilterName);
        if (path is not null)
        {
            Destination = path;
        }
    }

    /// <summary>Writes the backup with the chosen options, then shows the result step.</summary>
    [RelayCommand(CanExecute = nameof(CanExecuteNext))]
    private async Task NextAsync()
    {
        _backupCts = new CancellationTokenSource();
        // Moving to step 2 disables NextCommand at once.
        Step = 2;
        try
        {
            var result = await _backupService.CreateBackupAsync(
                Destination,
                ProtectWithPassword ? Password : null,
                progress: null,
                new BackupOptions(IncludeDocumentFiles),
                _backupCts.Token);
            // Result is assigned last. Its change notification refreshes ResultText, which reads
            // these two flags, so they must already hold the new values.
            ResultEncrypted = ProtectWithPassword;
            ResultIncludedFiles = IncludeDocumentFiles;
            Result = result;
            Step = 3;
        }
        catch (OperationCanceledException)
        {
            // A cancelled backup returns silently to the options, and the values already entered
            // are kept.
            Step = 1;
        }
        catch (Exception ex)
        {
            Step = 1;
            // Any other failure also returns to step 1, then shows the exception message.
            await _dialogService.ShowErrorAsync(Strings.CreatingBackupTitle, ex.Message);
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        // Before the first backup since Reset this does nothing, because _backupCts is null.
        _backupCts?.Cancel();
    }

    [RelayCommand]
    private void Close() =>
        WizardCloseRequested?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Chooses among three plural word forms: 1 gives the singular; counts ending in 2–4, except
    /// 12–14, give the few form (2, 23, 104); everything else gives the many form (0, 5, 12, 111).
    /// </summary>
    private static string PolishFilesWord(int count)
    {
        if (count == 1)
        {
            return Strings.FilesWordSingular;
        }

        var mod10 = count % 10;
        var mod100 = count % 100;
        return mod10 is >= 2 and <= 4 && (mod100 < 10 || mod100 > 20)
            ? Strings.FilesWordFew
            : Strings.FilesWordMany;
    }

    /// <summary>
    /// Uses binary units and the invariant culture. For example, 1,610,612,736 bytes gives "1.5
    /// GB", 3,000,000 bytes gives "3 MB" (2.86 rounded) and 900 bytes gives "900 B".
    /// </summary>
    private static string FormatBytes(long bytes)
    {
        const long gb = 1024L * 1024 * 1024;
        if (bytes >= gb)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.#} GB", bytes / (double)gb);
        }

        const long mb = 1024L * 1024;
        if (bytes >= mb)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0} MB", bytes / (double)mb);
        }

        const long kb = 1024L;
        return bytes >= kb
            ? string.Format(CultureInfo.InvariantCulture, "{0:0} KB", bytes / (double)kb)
            : string.Format(CultureInfo.InvariantCulture, "{0} B", bytes);
    }
}
