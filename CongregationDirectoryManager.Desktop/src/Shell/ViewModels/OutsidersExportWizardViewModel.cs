/*
 * A three-step wizard for exporting outsider records to PDF. Step 1 collects the year, period,
 * layout, optional password and destination. Step 2 runs the export service under a cancellation
 * token, and step 3 shows the returned summary. The Step value decides which panel is visible and
 * which title is shown. Reset cancels any running export and restores the defaults from the active
 * service year and today's contact window. Close may open the output folder and then raises
 * WizardCloseRequested.
 */
using System;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Outsiders.Domain;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Pdf;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

public sealed partial class OutsidersExportWizardViewModel : ObservableObject
{
    private readonly IOutsiderExportService _exportService;
    private readonly IDialogService _dialogService;
    private readonly IActiveServiceYearProvider _activeYearProvider;
    /// <summary>
    /// Created by Next for each export run and cancelled by Cancel or Reset; it stays null until
    /// the first run.
    /// </summary>
    private CancellationTokenSource? _cts;

    public OutsidersExportWizardViewModel(
        IOutsiderExportService exportService,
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

    public event EventHandler? WizardCloseRequested;

    /// <summary>
    /// 1 = options, 2 = exporting, 3 = result; the IsStep flags and StepTitle are all derived from
    /// this value.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsStepOptions))]
    [NotifyPropertyChangedFor(nameof(IsStepProgress))]
    [NotifyPropertyChangedFor(nameof(IsStepResult))]
    [NotifyPropertyChangedFor(nameof(IsCancelBlocked))]
    [NotifyPropertyChangedFor(nameof(StepTitle))]
    private int _step = 1;

    public bool IsStepOptions => Step == 1;

    public bool IsStepProgress => Step == 2;

    public bool IsStepResult => Step == 3;

    public bool IsCancelBlocked => Step == 2;

    [ObservableProperty] private int _year;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DestinationLabel))]
    [NotifyCanExecuteChangedFor(nameof(NextCommand))]
    private bool _splitByResponsible;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsPeriod1))]
    [NotifyPropertyChangedFor(nameof(IsPeriod2))]
    private int _period = 1;

    /// <summary>
    /// IsPeriod1 and IsPeriod2 work as a radio pair. A false assignment is ignored, so unchecking
    /// one button leaves Period alone and only the newly checked button writes its value.
    /// </summary>
    public bool IsPeriod1
    {
        get => Period == 1;
        set { if (value) Period = 1; }
    }

    public bool IsPeriod2
    {
        get => Period == 2;
        set { if (value) Period = 2; }
    }

    [ObservableProperty] private bool _protect;
    [ObservableProperty] private string _password = string.Empty;
    [ObservableProperty] private bool _revealPassword;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(NextCommand))]
    private string _destination = string.Empty;

    [ObservableProperty] private bool _openDestinationFolder = true;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ResultText))]
    private OutsiderExportSummary? _result;

    // Single: a destination file. Split: a destination folder.
    public string DestinationLabel =>
        SplitByResponsible ? Strings.DestinationFolderLabel : Strings.DestinationFileLabel;

    public string StepTitle => Step switch
    {
        1 => Strings.OutsidersExportStepOptionsTitle,
        2 => Strings.ExportingTitle,
        3 => Strings.ExportResultTitle,
        _ => string.Empty,
    };

    /// <summary>
    /// For example, with Period 2 the placeholder receives "II". The failures sentence is appended
    /// only when at least one failure was reported.
    /// </summary>
    public string ResultText =>
        Result is null ? string.Empty :
        string.Format(Strings.OutsidersExportResultFormat,
                      Result.WrittenCount, Result.FileCount, Roman(Period), Year, Result.Destination) +
        (Result.Failures.Count > 0 ? string.Format(Strings.FailuresCountFormat, Result.Failures.Count) : string.Empty);

    public void Reset()
    {
        // Cancelling before disposing lets a running export observe the cancellation. Clearing the
        // field afterwards keeps Cancel from touching the disposed source.
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = null;

        Step = 1;
        Year = _activeYearProvider.ActiveYear;
        // The default period comes from the contact window that contains today's date.
        Period = ContactWindow.Current(DateOnly.FromDateTime(DateTime.Today)).Period;
        SplitByResponsible = false;
        Protect = false;
        Password = string.Empty;
        RevealPassword = false;
        Destination = string.Empty;
        OpenDestinationFolder = true;
        Result = null;
    }

    /// <summary>
    /// Next is enabled only on step 1 with a non-blank destination. When Protect is on, the
    /// password must also be non-empty, so Protect true with an empty Password keeps Next disabled.
    /// </summary>
    private bool CanExecuteNext() =>
        Step == 1 && !string.IsNullOrWhiteSpace(Destination) && (!Protect || Password.Length > 0);

    [RelayCommand]
    private void Cancel() => _cts?.Cancel();

    /// <summary>Split: a folder for the per-elder files. Single: the PDF file to write.</summary>
    [RelayCommand]
    private async Task PickDestination()
    {
        var picked = SplitByResponsible
            ? await _dialogService.PickFolderAsync(Strings.DestinationFolderLabel)
            : await _dialogService.SaveFileAsync(Strings.DestinationFileLabel, $"{OutsiderPdfColumns.Title} {Year}.pdf");
        // An empty result, such as a dismissed dialog, keeps the previously chosen destination.
        if (!string.IsNullOrEmpty(picked)) Destination = picked;
    }

    /// <summary>Runs the export (step 2) and shows its result (step 3); a cancel goes back to the options.</summary>
    [RelayCommand(CanExecute = nameof(CanExecuteNext))]
    private async Task Next()
    {
        Step = 2;
        _cts = new CancellationTokenSource();
        try
        {
            // The password is passed only when Protect is on; otherwise null is sent even if text
            // was typed.
            Result = await _exportService.ExportAsync(
                new OutsiderExportRequest(Year, Period,
                    SplitByResponsible ? OutsiderExportLayout.ByResponsible : OutsiderExportLayout.Whole,
                    Destination, Protect ? Password : null),
                cancellationToken: _cts.Token);
            Step = 3;
        }
        catch (OperationCanceledException)
        {
            // A cancelled export returns to the options with every input kept and shows no error.
            Step = 1;
        }
        catch (Exception ex)
        {
            // Any other failure also returns to the options first and then shows the exception
            // message.
            Step = 1;
            await _dialogService.ShowErrorAsync(Strings.ExportErrorTitle, ex.Message);
        }
    }

    /// <summary>
    /// Protect and Password are read by CanExecuteNext, so changing either one re-evaluates whether
    /// Next is enabled.
    /// </summary>
    partial void OnProtectChanged(bool value) => NextCommand.NotifyCanExecuteChanged();

    partial void OnPasswordChanged(string value) => NextCommand.NotifyCanExecuteChanged();

    [RelayCommand]
    private void Close()
    {
        // The folder opens only when a result exists and it wrote at least one record.
        if (OpenDestinationFolder && Result is { WrittenCount: > 0 })
        {
            // Split mode: the destination is the folder itself. Single mode: its parent.
            var folder = SplitByResponsible ? Destination : System.IO.Path.GetDirectoryName(Destination);
            if (!string.IsNullOrEmpty(folder)) _dialogService.OpenFolder(folder);
        }

        WizardCloseRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Any value other than 2 renders as "I".
    /// </summary>
    private static string Roman(int period) => period == 2 ? "II" : "I";
}
