/*
 * Drives a three-step contact export. Initialize resets every option, and PickDestination fills
 * Destination. Export builds a ContactExportRequest from the options and awaits the export
 * service. Close opens the output folder and raises the close events. Step is the single state
 * value that the step flags and the export command's availability follow, and a cancellation
 * source created per run is shared with Cancel.
 */
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>
/// The contact export wizard: the active year's publishers with their contact data, as an Excel
/// workbook or an editable PDF form, alphabetical or by group, in one file or one per group.
/// Step 1 options, step 2 progress, step 3 result.
/// </summary>
public sealed partial class ContactExportWizardViewModel : ObservableObject
{
    private readonly IContactExportService _exportService;
    private readonly IDialogService _dialogService;
    private readonly IActiveServiceYearProvider _activeYearProvider;
    /// <summary>
    /// One source per export run, shared by ExportAsync and Cancel; Initialize cancels any source
    /// left from an earlier run.
    /// </summary>
    private CancellationTokenSource? _cts;

    public ContactExportWizardViewModel(
        IContactExportService exportService,
        IDialogService dialogService,
        IActiveServiceYearProvider activeYearProvider)
    {
        ArgumentNullException.ThrowIfNull(exportService);
        ArgumentNullException.ThrowIfNull(dialogService);
        ArgumentNullException.ThrowIfNull(activeYearProvider);
        _exportService = exportService;
        _dialogService = dialogService;
        _activeYearProvider = activeYearProvider;
    }

    /// <summary>Raised when the user closes the result step.</summary>
    public event EventHandler? ExportCompleted;

    public event EventHandler? WizardCloseRequested;

    /// <summary>Set by the host: ends the overlay so that it can be opened again.</summary>
    public Action? RequestRetry { get; set; }

    /// <summary>
    /// 1 is the options step, 2 the running export and 3 the result; every derived flag and the
    /// export command's availability follow this value.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsConfigStep), nameof(IsProgressStep), nameof(IsResultStep), nameof(IsExportCancelBlocked))]
    [NotifyCanExecuteChangedFor(nameof(ExportCommand))]
    private int _step = 1;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsPdf), nameof(Title))]
    private ContactExportFormat _format;

    [ObservableProperty] private bool _byGroup;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DestinationLabel))]
    [NotifyCanExecuteChangedFor(nameof(ExportCommand))]
    private bool _separateFilePerGroup;

    [ObservableProperty] private bool _includeInactive;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ExportCommand))]
    private bool _protectWithPassword;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ExportCommand))]
    private string _password = string.Empty;

    [ObservableProperty] private bool _revealPassword;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ExportCommand))]
    private string _destination = string.Empty;

    [ObservableProperty] private bool _openDestinationFolder = true;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ResultText))]
    private ContactExportSummary? _result;

    public bool IsPdf => Format == ContactExportFormat.Pdf;
    public bool IsConfigStep => Step == 1;
    public bool IsProgressStep => Step == 2;
    public bool IsResultStep => Step == 3;
    public bool IsExportCancelBlocked => Step == 2;
    public string Title => Strings.ExportContactsMenuItem;

    /// <summary>One file asks for a file name; separate files per group ask for a folder.</summary>
    public string DestinationLabel => SeparateFilePerGroup ? Strings.DestinationFolderLabel : Strings.DestinationFileLabel;

    /// <summary>
    /// A FileCount above 1 picks the multi-file text: 3 files holding 40 contacts put 40 into it,
    /// while a single file uses the single-file text.
    /// </summary>
    public string ResultText => Result is null
        ? string.Empty
        : string.Format(Result.FileCount > 1 ? Strings.ExportedContactsMultiFileFormat : Strings.ExportedContactsSingleFileFormat, Result.Exported);

    /// <summary>Starts afresh in the format the menu item asked for.</summary>
    public void Initialize(ExportMode mode)
    {
        // A run still going from an earlier opening is stopped before the options reset.
        _cts?.Cancel();
        _cts = null;
        Step = 1;
        // Any mode other than Pdf gives Excel.
        Format = mode == ExportMode.Pdf ? ContactExportFormat.Pdf : ContactExportFormat.Excel;
        ByGroup = false;
        SeparateFilePerGroup = false;
        IncludeInactive = false;
        ProtectWithPassword = false;
        Password = string.Empty;
        RevealPassword = false;
        Destination = string.Empty;
        OpenDestinationFolder = true;
        Result = null;
    }

    /// <summary>
    /// A file path and a folder path cannot stand in for each other, so switching between them
    /// drops the old destination.
    /// </summary>
    partial void OnSeparateFilePerGroupChanged(bool value) => Destination = string.Empty;

    [RelayCommand]
    private async Task PickDestinationAsync()
    {
        var extension = IsPdf ? "pdf" : "xlsx";
        var picked = SeparateFilePerGroup
            ? await _dialogService.PickFolderAsync(Strings.DestinationFolderLabel)
            : await _dialogService.SaveFileAsync(Strings.DestinationFileLabel, "Kontakty." + extension, extension, IsPdf ? "PDF" : "Excel");
        // An empty result, as from a cancelled dialog, keeps the destination already chosen.
        if (!string.IsNullOrEmpty(picked))
            Destination = picked;
    }

    /// <summary>
    /// Export is allowed only on step 1, with a destination and, when protection is on, a non-empty
    /// password; protection on with an empty password disables it.
    /// </summary>
    private bool CanExport() =>
        Step == 1 && !string.IsNullOrWhiteSpace(Destination) && (!ProtectWithPassword || Password.Length > 0);

    [RelayCommand(CanExecute = nameof(CanExport))]
    private async Task ExportAsync()
    {
        _cts = new CancellationTokenSource();
        Step = 2;
        var request = new ContactExportRequest(
            Destination, Format, IncludeInactive, ProtectWithPassword ? Password : string.Empty,
            ByGroup ? ContactExportLayout.ByGroup : ContactExportLayout.Alphabetical,
            _activeYearProvider.ActiveYear == 0 ? null : _activeYearProvider.ActiveYear,
            SeparateFilePerGroup, IsPdf);
        try
        {
            Result = await _exportService.ExportAsync(request, _cts.Token);
            // Reached only when the service returned, so the result step always has a summary.
            Step = 3;
        }
        catch (OperationCanceledException)
        {
            // A cancelled export returns to the options with every choice kept.
            Step = 1;
        }
        catch (Exception ex)
        {
            // Other failures also return to the options before the error dialog shows.
            Step = 1;
            await _dialogService.ShowErrorAsync(Strings.ExportErrorTitle, ex.Message);
        }
    }

    /// <summary>Stops a running export; otherwise ends the wizard without exporting.</summary>
    [RelayCommand]
    public void Cancel()
    {
        if (Step == 2)
            _cts?.Cancel();
        else
            RequestRetry?.Invoke();
    }

    [RelayCommand]
    private void Close()
    {
        // The folder opens only when at least one contact was exported. A per-group export names
        // the folder directly, while a single file gives its directory part.
        if (OpenDestinationFolder && Result is { Exported: > 0 })
        {
            var folder = SeparateFilePerGroup ? Destination : Path.GetDirectoryName(Destination);
            // GetDirectoryName can give null or empty, for example for a root path, and then
            // nothing opens.
            if (!string.IsNullOrEmpty(folder))
                _dialogService.OpenFolder(folder);
        }

        WizardCloseRequested?.Invoke(this, EventArgs.Empty);
        ExportCompleted?.Invoke(this, EventArgs.Empty);
    }
}
