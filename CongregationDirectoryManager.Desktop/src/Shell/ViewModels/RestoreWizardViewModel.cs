/*
 * Drives the restore wizard. Setting Destination opens the backup right away into a session. If
 * the backup needs a password, the user types it and opens it again. Each open, and each change of
 * Mode, rebuilds the per-table preview from that session. Next confirms a Replace, blocks
 * cancelling while RestoreAsync runs, and moves to the result step on success or back to options
 * on failure. Close ends the wizard and restarts the program so every screen reads the restored
 * data.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>
/// The restore wizard: pick a backup (its password when it has one), preview per table what the chosen
/// mode would bring in, restore, then start the program afresh on the restored data.
/// </summary>
public sealed partial class RestoreWizardViewModel : ObservableObject
{
    /// <summary>
    /// Maps backup entry names to the table labels shown in the preview. An entry missing from this
    /// map is shown under its raw entry name.
    /// </summary>
    private static readonly Dictionary<string, string> EntryLabels = new()
    {
        ["data/service-years.ndjson"] = "Lata służbowe",
        ["data/publishers.ndjson"] = "Głosiciele",
        ["data/service-groups.ndjson"] = "Grupy służby",
        ["data/service-year-cards.ndjson"] = "Karty S-21",
        ["data/inactive-cards.ndjson"] = "Karty nieaktywnych",
        ["data/inactive-group-assignments.ndjson"] = "Przydziały nieaktywnych do grup",
        ["data/pioneer-analyses.ndjson"] = "Analizy pionierów",
        ["data/meeting-attendance.ndjson"] = "Obecność na zebraniach",
        ["data/monthly-attendance-overrides.ndjson"] = "Miesięczne sumy obecności",
        ["data/circuit-overseer.ndjson"] = "Nadzorca obwodu",
        ["data/outsiders.ndjson"] = "Osoby usunięte",
        ["data/outsider-contact-periods.ndjson"] = "Kontakty z osobami usuniętymi",
        ["data/tags.ndjson"] = "Tagi",
        ["data/documents.ndjson"] = "Dokumenty",
        ["data/external-publishers.ndjson"] = "Głosiciele z innych zborów",
        ["data/prison-facilities.ndjson"] = "Zakłady karne",
    };

    private readonly IDatabaseRestoreService _restoreService;
    private readonly IDialogService _dialogService;
    private readonly IApplicationLifetime _lifetime;
    /// <summary>
    /// Set only by a successful open, and cleared whenever the file changes or a new open starts.
    /// Both the preview and the restore require it.
    /// </summary>
    private RestoreSession? _session;

    public RestoreWizardViewModel(IDatabaseRestoreService restoreService, IDialogService dialogService, IApplicationLifetime lifetime)
    {
        _restoreService = restoreService;
        _dialogService = dialogService;
        _lifetime = lifetime;
    }

    /// <summary>Raised when the wizard is done with: cancelled on the options step or closed after a restore.</summary>
    public event Action? Dismissed;

    /// <summary>
    /// A change re-raises the step flags, the cancel block and the title, and re-checks Next, whose
    /// guard depends on Step.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsStepOptions), nameof(IsStepProgress), nameof(IsStepResult), nameof(IsRestoreCancelBlocked), nameof(StepTitle))]
    [NotifyCanExecuteChangedFor(nameof(NextCommand))]
    public partial int Step { get; set; } = 1;

    /// <summary>The backup file to restore from (the name the shared wizard body binds).</summary>
    [ObservableProperty]
    public partial string Destination { get; set; } = "";

    /// <summary>
    /// Typing a password re-checks Open, which is disabled while a required password is empty.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(OpenCommand))]
    public partial string Password { get; set; } = "";

    [ObservableProperty]
    public partial bool IsPasswordNeeded { get; set; }

    /// <summary>
    /// A change re-raises both radio flags. The change hook below then rebuilds the preview.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsMerge), nameof(IsReplace))]
    public partial RestoreMode Mode { get; set; } = RestoreMode.Merge;

    /// <summary>
    /// Radio-button pair with IsReplace. Only a true value is acted on, so a button turning itself
    /// off never changes Mode.
    /// </summary>
    public bool IsMerge
    {
        get => Mode == RestoreMode.Merge;
        set
        {
            if (value)
                Mode = RestoreMode.Merge;
        }
    }

    public bool IsReplace
    {
        get => Mode == RestoreMode.Replace;
        set
        {
            if (value)
                Mode = RestoreMode.Replace;
        }
    }

    /// <summary>The preview: per table, the rows the restore would write.</summary>
    [ObservableProperty]
    public partial IReadOnlyList<RestoreProjectionRow> Rows { get; private set; } = [];

    /// <summary>The preview's summary line, or what went wrong opening the backup.</summary>
    [ObservableProperty]
    public partial string Message { get; private set; } = "";

    [ObservableProperty]
    public partial string ResultText { get; private set; } = "";

    public bool IsStepOptions => Step == 1;

    public bool IsStepProgress => Step == 2;

    public bool IsStepResult => Step == 3;

    /// <summary>While the restore writes, neither Escape nor a click outside may end the wizard.</summary>
    public bool IsRestoreCancelBlocked => Step == 2;

    public string StepTitle => Step switch
    {
        1 => "Wybierz kopię zapasową i sposób przywrócenia",
        2 => Strings.BackupPhaseRestoreTitle,
        _ => "Kopia zapasowa przywrócona",
    };

    /// <summary>
    /// Clears the session first, so the property hooks fired by the resets below do nothing: the
    /// Destination hook opens nothing for an empty name, and the Mode hook's preview returns at
    /// once. The final call is needed because _session is a plain field.
    /// </summary>
    public void Reset()
    {
        _session = null;
        Step = 1;
        Destination = Password = Message = ResultText = "";
        IsPasswordNeeded = false;
        Mode = RestoreMode.Merge;
        Rows = [];
        NextCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// A new file drops the old session and any old password requirement, then opens the file at
    /// once. Blank names are ignored. The open is started without being awaited.
    /// </summary>
    partial void OnDestinationChanged(string value)
    {
        _session = null;
        Password = "";
        IsPasswordNeeded = false;
        if (!string.IsNullOrWhiteSpace(value))
            _ = OpenAsync();
    }

    /// <summary>
    /// Re-previews in the new mode without awaiting. With no session open this is a no-op.
    /// </summary>
    partial void OnModeChanged(RestoreMode value) => _ = PreviewAsync();

    [RelayCommand]
    private async Task BrowseAsync()
    {
        if (await _dialogService.OpenBackupFileAsync(Strings.BackupPhaseRestoreTitle) is { } path)
            Destination = path;
    }

    /// <summary>
    /// Open is allowed unless a password is required and still empty.
    /// </summary>
    private bool CanOpen => !IsPasswordNeeded || !string.IsNullOrEmpty(Password);

    /// <summary>Reads the chosen backup (with the typed password) and previews it.</summary>
    [RelayCommand(CanExecute = nameof(CanOpen))]
    private async Task OpenAsync()
    {
        // Clearing the session and rows first means a failed open leaves no stale preview, and
        // restoring stays disabled.
        _session = null;
        Rows = [];
        try
        {
            // The typed password is sent only after the backup has asked for one. The first
            // attempt always goes without a password.
            _session = await _restoreService.OpenAsync(Destination, IsPasswordNeeded ? Password : null);
            IsPasswordNeeded = false;
            await PreviewAsync();
        }
        catch (BackupPasswordRequiredException)
        {
            IsPasswordNeeded = true;
            Message = "Ta kopia jest chroniona hasłem. Wpisz hasło i otwórz ją.";
        }
        catch (Exception ex) when (ex is InvalidBackupException or IOException or UnauthorizedAccessException)
        {
            // An invalid backup after a password was given is reported as a wrong password or a
            // damaged file. Every other listed error shows its own message.
            Message = ex is InvalidBackupException && IsPasswordNeeded
                ? "Nieprawidłowe hasło albo uszkodzony plik kopii."
                : ex.Message;
        }
        // The session field may have changed whether or not the open succeeded, so Next is always
        // re-checked here.
        NextCommand.NotifyCanExecuteChanged();
    }

    private async Task PreviewAsync()
    {
        if (_session is null)
            return;

        var projection = await _restoreService.ProjectAsync(_session, Mode);
        // Tables with nothing incoming are left out. Each row shows the table label and the number
        // of rows the chosen mode would insert.
        Rows = projection.Entries.Where(e => e.Incoming > 0)
            .Select(e => new RestoreProjectionRow(EntryLabels.GetValueOrDefault(e.Entry, e.Entry), e.ToInsert)).ToList();
        // The backup's UTC creation time is shown in local time using the short "g" date/time
        // format, followed by the totals for incoming, inserted and skipped rows.
        Message = $"Kopia z {_session.Manifest.CreatedAtUtc.ToLocalTime():g}: {projection.TotalIncoming} wierszy, "
            + $"do przywrócenia {projection.TotalToInsert}, pominiętych {projection.TotalToSkip}.";
    }

    /// <summary>
    /// Restoring is possible only from the options step with an open backup. Once Step changes,
    /// this also stops the command from running twice.
    /// </summary>
    private bool CanRestore() => Step == 1 && _session is not null;

    [RelayCommand(CanExecute = nameof(CanRestore))]
    private async Task NextAsync()
    {
        // Replace mode needs an explicit destructive confirmation. If it is declined, the wizard
        // stays on the options step and nothing is written.
        if (Mode == RestoreMode.Replace && !await _dialogService.ShowDestructiveConfirmAsync(
                Strings.BackupPhaseRestoreTitle,
                "Obecne dane zostaną zastąpione danymi z kopii. Kopia bieżącej bazy zostanie zachowana obok niej.",
                Strings.RestoreButtonLabel,
                Strings.Cancel))
            return;

        // Entering step 2 blocks Cancel before any writing starts.
        Step = 2;
        try
        {
            var done = await _restoreService.RestoreAsync(_session!, Mode, null);
            ResultText = string.Format(Strings.RestoredStatusFormat, $"{done.TotalToInsert} wierszy, pominiętych {done.TotalToSkip}")
                + "\nProgram uruchomi się ponownie z przywróconymi danymi.";
            Step = 3;
        }
        catch (Exception ex)
        {
            // On failure the wizard returns to the options step with the session still open, so
            // the restore can be retried.
            Step = 1;
            await _dialogService.ShowErrorAsync(Strings.BackupPhaseRestoreTitle, ex.Message);
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        // Ignored while the restore is writing, so the wizard cannot close mid-restore.
        if (!IsRestoreCancelBlocked)
            Dismissed?.Invoke();
    }

    /// <summary>After a restore every open screen holds the old data, so the program starts afresh.</summary>
    [RelayCommand]
    private void Close()
    {
        Dismissed?.Invoke();
        _lifetime.Restart();
    }
}
