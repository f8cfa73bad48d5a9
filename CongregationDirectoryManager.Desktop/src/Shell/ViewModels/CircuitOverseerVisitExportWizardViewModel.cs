/*
 * Drives a three-step dialog: it collects export options for a circuit overseer visit, runs the
 * export through an injected service while showing progress, then shows the summary. The Step
 * field is the one piece of state behind the step flags, the title, cancel blocking and whether
 * Next is available. Reset is meant to run each time the wizard opens; it clears options and
 * results and takes the year from the active service year. NextAsync builds a request from the
 * current options and moves to step 3 on success, or back to step 1 on cancellation or error. The
 * host learns that the wizard has ended through the RequestRetry callback, WizardCloseRequested
 * and ExportCompleted.
 */
using System;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels
{
    /// <summary>
    /// De exportwizard voor het bezoek van de kringopziener:
    /// stap 1 opties, stap 2 voortgang, stap 3 resultaat.
    /// Sluiten wordt via <see cref="WizardCloseRequested"/> aan de host gemeld.
    /// </summary>
    public sealed partial class CircuitOverseerVisitExportWizardViewModel : ObservableObject
    {
        private readonly ICircuitOverseerVisitExportService _exportService;
        private readonly IDialogService _dialogService;
        private readonly IActiveServiceYearProvider _activeYearProvider;

        /// <summary>
        /// Token source of the export in flight. NextAsync creates a new one, and Cancel or Reset
        /// cancels it; it is null before the first export and after Reset.
        /// </summary>
        private CancellationTokenSource? _exportCts;

        /// <summary>
        /// Changing Step re-evaluates NextCommand, so Next is only available on step 1, which keeps
        /// a second export from starting while one runs.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsStepOptions))]
        [NotifyPropertyChangedFor(nameof(IsStepProgress))]
        [NotifyPropertyChangedFor(nameof(IsStepResult))]
        [NotifyPropertyChangedFor(nameof(IsExportCancelBlocked))]
        [NotifyPropertyChangedFor(nameof(StepTitle))]
        [NotifyCanExecuteChangedFor(nameof(NextCommand))]
        private int _step = 1;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(NextCommand))]
        private string _destination = string.Empty;

        [ObservableProperty]
        private bool _includeUngroupedFile;

        [ObservableProperty]
        private bool _includeInactiveFile;

        [ObservableProperty]
        private bool _includePioneersFile;

        [ObservableProperty]
        private bool _includeInactivePioneers;

        [ObservableProperty]
        private bool _forCircuitOverseer;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(NextCommand))]
        private bool _protectWithPassword;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(NextCommand))]
        private string _password = string.Empty;

        [ObservableProperty]
        private bool _revealPassword;

        [ObservableProperty]
        private bool _openDestinationFolder = true;

        [ObservableProperty]
        private int _year;

        [ObservableProperty]
        private int _processed;

        [ObservableProperty]
        private int _total;

        [ObservableProperty]
        private int _percent;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ResultText))]
        [NotifyPropertyChangedFor(nameof(HasFailures))]
        private CircuitOverseerVisitExportSummary? _result;

        /// <summary>Voortgangstekst: aantal gemaakte bestanden van het totaal.</summary>
        public string ProgressText =>
            string.Format(Strings.CreatedFilesProgressFormat, Processed, Total);

        /// <summary>
        /// A null Result or a null Failures list both give false.
        /// </summary>
        public bool HasFailures =>
            Result?.Failures is { Count: > 0 };

        public string ResultText =>
            Result != null
                ? string.Format(Strings.CoVisitResultTextFormat, Result.FileCount,
                    Result.CardsExported, Result.DestinationFolder)
                : string.Empty;

        public bool IsStepOptions => Step == 1;

        public bool IsStepProgress => Step == 2;

        public bool IsStepResult => Step == 3;

        /// <summary>Tijdens het maken is afbreken niet toegestaan.</summary>
        public bool IsExportCancelBlocked => Step == 2;

        /// <summary>
        /// Any step outside 1 to 3 yields an empty title.
        /// </summary>
        public string StepTitle => Step switch
        {
            1 => Strings.CoVisitStepOptionsTitle,
            2 => Strings.CreatingDocumentsTitle,
            3 => Strings.ExportResultTitle,
            _ => string.Empty
        };

        public CircuitOverseerVisitExportWizardViewModel(
            ICircuitOverseerVisitExportService exportService,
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

        /// <summary>
        /// Zet elke keer als de wizard opent alle opties op hun startstand
        /// (nooit de laatste keuzes onthouden).
        /// </summary>
        public void Reset()
        {
            // Cancelling before disposing lets an export that is still running see the
            // cancellation, so NextAsync ends in its OperationCanceledException branch.
            _exportCts?.Cancel();
            _exportCts?.Dispose();
            _exportCts = null;

            Step = 1;

            // The year is not kept from a previous run; it follows the provider's current active
            // year.
            Year = _activeYearProvider.ActiveYear;
            Destination = string.Empty;
            IncludeUngroupedFile = false;
            IncludeInactiveFile = false;
            IncludePioneersFile = false;
            IncludeInactivePioneers = false;
            ForCircuitOverseer = false;
            ProtectWithPassword = false;
            Password = string.Empty;
            RevealPassword = false;
            OpenDestinationFolder = true;

            Processed = 0;
            Total = 0;
            Percent = 0;
            Result = null;
        }

        /// <summary>
        /// Next needs step 1, a non-blank destination and, only when password protection is on, a
        /// non-empty password. A password made only of spaces passes, because only emptiness is
        /// checked.
        /// </summary>
        private bool CanExecuteNext() =>
            Step == 1
                && !string.IsNullOrWhiteSpace(Destination)
                && (!ProtectWithPassword || !string.IsNullOrEmpty(Password));

        partial void OnProcessedChanged(int value) => OnPropertyChanged(nameof(ProgressText));

        partial void OnTotalChanged(int value) => OnPropertyChanged(nameof(ProgressText));

        /// <summary>Verwerkt een voortgangsmelding van de export.</summary>
        private void ApplyProgress(ExportProgress report)
        {
            Processed = report.Processed;
            Total = report.Total;
            // An empty total counts as done (100). Otherwise integer division truncates, so 3 of 8
            // gives 300 / 8 = 37.
            Percent = report.Total == 0 ? 100 : report.Processed * 100 / report.Total;
            OnPropertyChanged(nameof(ProgressText));
        }

        [RelayCommand]
        public void Cancel()
        {
            // Outside the running export, Cancel ends the wizard.
            if (Step != 2)
                RequestRetry?.Invoke();
            // The token is cancelled on every call. On step 2 this is the only effect, and a
            // running ExportAsync that honours the token ends in NextAsync's cancellation branch.
            _exportCts?.Cancel();
        }

        [RelayCommand]
        private void Close()
        {
            // The folder opens before the host is told to close, and only if the option is still
            // on and a destination was chosen.
            if (OpenDestinationFolder && !string.IsNullOrEmpty(Destination))
            {
                _dialogService.OpenFolder(Destination);
            }

            // The close request is raised before ExportCompleted, so ExportCompleted handlers run
            // after the host has already been asked to close.
            WizardCloseRequested?.Invoke(this, EventArgs.Empty);
            ExportCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Writes the visit files (step 2), then shows the result (step 3).</summary>
        [RelayCommand(CanExecute = nameof(CanExecuteNext))]
        private async Task NextAsync()
        {
            _exportCts = new CancellationTokenSource();
            Step = 2;
            // The password is sent only when protection is on; otherwise null is passed, even if
            // the user typed a password.
            var request = new CircuitOverseerVisitExportRequest(Year, Destination, IncludeUngroupedFile, IncludeInactiveFile,
                IncludePioneersFile, IncludeInactivePioneers, ForCircuitOverseer, ProtectWithPassword ? Password : null);
            try
            {
                // Progress<T> posts ApplyProgress to the synchronization context captured when it
                // is constructed, so if this runs on the UI thread, the progress properties are
                // updated there.
                Result = await _exportService.ExportAsync(request, new Progress<ExportProgress>(ApplyProgress), _exportCts.Token);
                Step = 3;
            }
            catch (OperationCanceledException)
            {
                // Cancellation returns quietly to the options step with the user's choices intact,
                // and no error dialog is shown.
                Step = 1;
            }
            catch (Exception ex)
            {
                // Other failures also return to step 1 before the message is awaited, so the error
                // dialog appears over the options step.
                Step = 1;
                await _dialogService.ShowErrorAsync(Strings.ExportErrorTitle, ex.Message);
            }
        }

        [RelayCommand]
        private async Task PickDestinationAsync()
        {
            var folder = await _dialogService.PickFolderAsync(Strings.DestinationFolderLabel);
            // A null or empty result from the picker leaves the current destination unchanged.
            if (!string.IsNullOrEmpty(folder))
                Destination = folder;
        }

        /// <summary>Set by the host: ends the overlay so that it can be opened again.</summary>
        public Action? RequestRetry { get; set; }

        /// <summary>Raised when the user closes the result step.</summary>
        public event EventHandler? ExportCompleted;

        /// <summary>Vraagt de host om de exportwizard te sluiten.</summary>
        public event EventHandler? WizardCloseRequested;
    }
}
