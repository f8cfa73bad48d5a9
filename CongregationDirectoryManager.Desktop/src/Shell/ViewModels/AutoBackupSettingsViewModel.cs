using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup;

namespace CongregationDirectoryManager.Desktop.Shell.ViewModels;

/// <summary>
/// Backs the automatic-backup card on the Settings screen: whether the backup
/// runs, when and how often, where the copies go, how many are kept, and
/// whether they are locked with a password.
/// </summary>
/// <remarks>
/// Every change is persisted the moment it's made, so the next backup sees
/// it; there is no "Apply".
/// </remarks>
public sealed partial class AutoBackupSettingsViewModel : ObservableObject
{
    /// <summary>What the card shows about the stored password, never its value.</summary>
    private enum PasswordState
    {
        /// <summary>There's no lock.</summary>
        None,

        /// <summary>A lock is saved on this computer — its value stays secret.</summary>
        Saved,

        /// <summary>A lock was saved, but can't be read back here.</summary>
        Unreadable,
    }

    private readonly ISettingsStore _settings;
    private readonly IDialogService _dialogService;
    private readonly ISecretProtector _protector;
    // True only while the constructor loads the stored values, which a change
    // notification would otherwise write straight back under its own name.
    private readonly bool _loading;
    private PasswordState _passwordState;

    /// <remarks>
    /// Loading the stored values doesn't write them back; only later changes
    /// are persisted.
    /// </remarks>
    public AutoBackupSettingsViewModel(
        ISettingsStore settings,
        IDialogService dialogService,
        ISecretProtector protector)
    {
        // All three services are needed for the life of the card, so a null one is rejected at
        // construction rather than at its first use.
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(dialogService);
        ArgumentNullException.ThrowIfNull(protector);

        _settings = settings;
        _dialogService = dialogService;
        _protector = protector;

        // Every On…Changed handler checks this flag. While it's set, the assignments below only
        // load values and write nothing back to the store.
        _loading = true;
        IsBackupEnabled = settings.Get(AppSettingKeys.AutoBackupEnabled);
        Moment = settings.Get(AppSettingKeys.AutoBackupMoment);
        Frequency = settings.Get(AppSettingKeys.AutoBackupFrequency);
        IncludeDocumentFiles = settings.Get(AppSettingKeys.AutoBackupIncludeDocumentFiles);
        // The resolver is used instead of the raw key, so the loaded count may differ from what is
        // stored.
        MaxCount = AutoBackupSettings.ResolveMaxCount(settings);
        // Sets both FolderPath and IsCustomFolder while the loading flag is still set.
        RefreshFolder();

        var stored = settings.Get(AppSettingKeys.AutoBackupProtectedPassword);
        // The switch follows whether anything is stored, so it stays on even when the stored value
        // is Unreadable.
        ProtectWithPassword = !string.IsNullOrEmpty(stored);
        // A stored value that the protector can't turn back into text (Unprotect gives null)
        // counts as Unreadable, not None. The card then says a lock exists but can't be used here,
        // instead of pretending there is none.
        _passwordState = string.IsNullOrEmpty(stored)
            ? PasswordState.None
            : protector.Unprotect(stored) is null ? PasswordState.Unreadable : PasswordState.Saved;

        // From here on, every property change is persisted.
        _loading = false;
    }

    /// <summary>
    /// The switch for the whole thing. Persisted the moment it changes, so a
    /// later run sees it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SummaryText))]
    public partial bool IsBackupEnabled { get; set; }

    /// <summary>Whether the schedule/limits/location panel is expanded.</summary>
    [ObservableProperty]
    public partial bool IsDetailsOpen { get; set; }

    [RelayCommand]
    private void OpenDetails() => IsDetailsOpen = true;

    [RelayCommand]
    private void CloseDetails() => IsDetailsOpen = false;

    /// <summary>The sentence the collapsed card shows in place of the controls.</summary>
    public string SummaryText
    {
        get
        {
            // Reads as one line — moment · frequency · limit — never two lines
            // trying to be a table.
            if (!IsBackupEnabled)
                return Strings.AutoBackupDisabledSummary;

            var parts = new[]
            {
                // Moment first: when it happens is what a reader wants to know first.
                Moment is AutoBackupMoment.AtExit ? Strings.AutoBackupMomentExit : Strings.AutoBackupMomentStartup,
                Frequency switch
                {
                    AutoBackupFrequency.EveryTime => Strings.AutoBackupFrequencyEveryTime,
                    AutoBackupFrequency.Weekly => Strings.AutoBackupFrequencyWeekly,
                    _ => Strings.AutoBackupFrequencyDaily,
                },
                string.Format(Strings.AutoBackupSummaryLimitFormat, MaxCount),
            };

            // Parts are joined with " · ", so three entries a, b and c become "a · b · c".
            return string.Join(" · ", parts);
        }
    }

    /// <summary>When the automatic backup runs — off the program's start or its exit.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsAtStartup), nameof(IsAtExit), nameof(SummaryText))]
    public partial AutoBackupMoment Moment { get; set; }

    public bool IsAtStartup
    {
        get => Moment is AutoBackupMoment.AtStartup;
        set
        {
            // Radio-button pair. A false from the button being unchecked is ignored, so only the
            // newly checked button sets Moment. Without this guard, each uncheck would flip the
            // value back.
            if (value)
                Moment = AutoBackupMoment.AtStartup;
        }
    }

    public bool IsAtExit
    {
        get => Moment is AutoBackupMoment.AtExit;
        set
        {
            if (value)
                Moment = AutoBackupMoment.AtExit;
        }
    }

    /// <summary>How often a new copy is made (only matters when the backup is on).</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsEveryTime), nameof(IsDaily), nameof(IsWeekly), nameof(SummaryText))]
    public partial AutoBackupFrequency Frequency { get; set; }

    public bool IsEveryTime
    {
        get => Frequency is AutoBackupFrequency.EveryTime;
        set
        {
            // Same rule as the moment buttons: only a true assignment changes Frequency.
            if (value)
                Frequency = AutoBackupFrequency.EveryTime;
        }
    }

    public bool IsDaily
    {
        get => Frequency is AutoBackupFrequency.Daily;
        set
        {
            if (value)
                Frequency = AutoBackupFrequency.Daily;
        }
    }

    public bool IsWeekly
    {
        get => Frequency is AutoBackupFrequency.Weekly;
        set
        {
            if (value)
                Frequency = AutoBackupFrequency.Weekly;
        }
    }

    /// <summary>Where the copies are written — resolved, so it's always a real path.</summary>
    [ObservableProperty]
    public partial string FolderPath { get; private set; } = "";

    /// <summary>Whether <see cref="FolderPath"/> is the program's default or one picked here.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FolderHint))]
    [NotifyCanExecuteChangedFor(nameof(ResetFolderCommand))]
    public partial bool IsCustomFolder { get; private set; }

    public string FolderHint =>
        IsCustomFolder ? Strings.AutoBackupFolderCustomHint : Strings.AutoBackupFolderDefaultHint;

    /// <summary>Drops the custom location back to the default folder.</summary>
    [RelayCommand(CanExecute = nameof(IsCustomFolder))]
    private void ResetFolder()
    {
        // Null removes the custom location. RefreshFolder then resolves the default and turns
        // IsCustomFolder off, which disables this command.
        _settings.Set<string?>(AppSettingKeys.AutoBackupFolder, null);
        RefreshFolder();
    }

    /// <summary>Picks a folder of the user's own for the copies.</summary>
    [RelayCommand]
    private async Task ChooseFolderAsync()
    {
        if (await _dialogService.PickFolderAsync(Strings.AutoBackupFolderCustomHint) is { } folder)
        {
            _settings.Set<string?>(AppSettingKeys.AutoBackupFolder, folder);
            RefreshFolder();
        }
    }

    /// <summary>
    /// Opens the backup folder in the operating system's own file manager —
    /// the shortest route to "where did those copies go".
    /// </summary>
    [RelayCommand]
    private void OpenFolder()
    {
        try
        {
            // Before the file manager is asked: a folder that doesn't exist yet
            // can't be opened.
            Directory.CreateDirectory(FolderPath);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Best effort; the open below is attempted regardless.
        }

        // Runs even if creating the folder failed, so the dialog service handles a path that may
        // not exist.
        _dialogService.OpenFolder(FolderPath);
    }

    private void RefreshFolder()
    {
        // The path always comes from the resolver, so an unset folder still shows the default
        // location. The custom flag is read separately from the raw setting.
        FolderPath = AutoBackupSettings.ResolveDirectory(_settings);

        // Empty/whitespace is the same as never set.
        IsCustomFolder = !string.IsNullOrWhiteSpace(_settings.Get(AppSettingKeys.AutoBackupFolder));
    }

    /// <summary>Whether a copy includes the archived files or only the database.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsWithoutDocumentFiles), nameof(IsWithDocumentFiles))]
    public partial bool IncludeDocumentFiles { get; set; }

    public bool IsWithoutDocumentFiles
    {
        get => !IncludeDocumentFiles;
        set
        {
            // Only a true assignment changes the value, so the two buttons can't undo each other.
            if (value)
                IncludeDocumentFiles = false;
        }
    }

    public bool IsWithDocumentFiles
    {
        get => IncludeDocumentFiles;
        set
        {
            if (value)
                IncludeDocumentFiles = true;
        }
    }

    /// <summary>Whether a copy needs a password to read it back.</summary>
    [ObservableProperty]
    public partial bool ProtectWithPassword { get; set; }

    /// <remarks>
    /// Turning the lock off forgets the saved password and any typed one
    /// straight away.
    /// </remarks>
    partial void OnProtectWithPasswordChanged(bool value)
    {
        // Only switching the lock off does anything here. Switching it on waits for SavePassword,
        // so nothing is stored until a password is actually typed.
        if (_loading || value)
            return;

        // Clearing the store first means that if a later step throws, no saved lock survives the
        // switch being turned off.
        _settings.Set<string?>(AppSettingKeys.AutoBackupProtectedPassword, null);
        Password = "";
        RevealPassword = false;
        SetPasswordState(PasswordState.None);
    }

    /// <summary>
    /// The password a locked copy is written with. Cleared once saved; the
    /// stored value is never read back into the field.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SavePasswordCommand))]
    public partial string Password { get; set; } = "";

    [ObservableProperty]
    public partial bool RevealPassword { get; set; }

    /// <summary>
    /// What the card shows in place of the typing: a saved lock is never shown
    /// back, so the one thing worth telling someone is <i>that</i> one is saved.
    /// </summary>
    public string PasswordStatusText => _passwordState switch
    {
        PasswordState.Saved => Strings.AutoBackupPasswordSavedStatus,
        PasswordState.Unreadable => Strings.AutoBackupPasswordUnreadableStatus,
        _ => Strings.AutoBackupPasswordNotSavedStatus,
    };

    /// <summary>Whether there's something to protect the copies with.</summary>
    private bool CanSavePassword => !string.IsNullOrEmpty(Password);

    /// <summary>
    /// Protects the typed password with the secret protector and keeps it, so
    /// automatic copies can be made locked while nobody is at the desktop. Only
    /// ever stored protected — the plain text below is cleared the moment this
    /// is done, never persisted.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSavePassword))]
    private void SavePassword()
    {
        // The password is protected and stored before the field is cleared. Reversing the two
        // would protect an empty string.
        _settings.Set(
            AppSettingKeys.AutoBackupProtectedPassword,
            _protector.Protect(Password));

        // Drop the plain text the same breath it's protected: the screen stops
        // showing it, and the viewmodel stops holding a copy.
        Password = "";
        RevealPassword = false;
        // This runs after the store write, so the card never reports a save that didn't happen.
        SetPasswordState(PasswordState.Saved);
    }

    private void SetPasswordState(PasswordState state)
    {
        _passwordState = state;
        // PasswordStatusText is computed from a plain field with no generated notification, so
        // every state change has to raise it by hand.
        OnPropertyChanged(nameof(PasswordStatusText));
    }

    public int MinMaxCount => 1;

    public int MaxMaxCount => 99;

    /// <summary>How many copies the backup folder keeps — older ones go.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SummaryText))]
    public partial int MaxCount { get; set; }

    partial void OnIsBackupEnabledChanged(bool value)
    {
        if (!_loading)
            _settings.Set(AppSettingKeys.AutoBackupEnabled, value);
    }

    partial void OnMomentChanged(AutoBackupMoment value)
    {
        if (!_loading)
            _settings.Set(AppSettingKeys.AutoBackupMoment, value);
    }

    partial void OnFrequencyChanged(AutoBackupFrequency value)
    {
        if (!_loading)
            _settings.Set(AppSettingKeys.AutoBackupFrequency, value);
    }

    partial void OnIncludeDocumentFilesChanged(bool value)
    {
        if (!_loading)
            _settings.Set(AppSettingKeys.AutoBackupIncludeDocumentFiles, value);
    }

    partial void OnMaxCountChanged(int value)
    {
        if (!_loading)
            _settings.Set(AppSettingKeys.AutoBackupMaxCount, Math.Clamp(value, MinMaxCount, MaxMaxCount));
    }
}
