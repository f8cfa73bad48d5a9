using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Reads the auto-backup settings a single time and runs a backup on demand — one pass of the
/// background trigger, or an immediate run from the settings page. Built fresh from the live settings
/// for each pass, so a change takes effect on the next pass with no app restart; nothing long-lived
/// is held between passes.
/// </summary>
/// <remarks>
/// The password is decrypted here and handed to the service as a plain in-flight value; the
/// protected form is all that's ever persisted. If that password can't be recovered — it was
/// protected for a different Windows account — the runner declines to back up at all rather than
/// write an encrypted bundle the user can never open.
/// </remarks>
public sealed class AutomaticBackupRunner
{
    private readonly IDatabaseBackupService _backup;
    private readonly IDbContextFactory<CdmDbContext> _factory;
    private readonly ISettingsStore _settings;
    private readonly ISecretProtector _protector;

    public AutomaticBackupRunner(
        IDatabaseBackupService backup,
        IDbContextFactory<CdmDbContext> factory,
        ISettingsStore settings,
        ISecretProtector protector)
    {
        ArgumentNullException.ThrowIfNull(backup);
        ArgumentNullException.ThrowIfNull(factory);
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(protector);
        _backup = backup;
        _factory = factory;
        _settings = settings;
        _protector = protector;
    }

    /// <summary>The stored backup moment, for the background trigger to branch on.</summary>
    public AutoBackupMoment Moment => _settings.Get<AutoBackupMoment>(AppSettingKeys.AutoBackupMoment);

    /// <summary>Whether auto-backup is switched on at all.</summary>
    public bool IsEnabled => _settings.Get<bool>(AppSettingKeys.AutoBackupEnabled);

    /// <summary>
    /// Whether the switch is on but the stored password can't be recovered (protected for a different
    /// Windows account), so no automatic backup can run in this session — the settings page surfaces it.
    /// </summary>
    public bool IsPasswordUnavailable
        => IsEnabled && !TryResolvePassword(out _);

    /// <summary>
    /// Performs one automatic backup pass. When the password can't be recovered, returns
    /// <see cref="AutomaticBackupStatus.PasswordUnavailable"/> and writes nothing.
    /// </summary>
    public async Task<AutomaticBackupOutcome> RunAsync(CancellationToken cancellationToken = default)
    {
        // A disabled switch reports NotDue rather than a distinct status, so callers see the same
        // outcome as a throttled pass.
        if (!IsEnabled)
            return new(AutomaticBackupStatus.NotDue);

        // Checked before building the service so a stored but unreadable password never reaches it
        // and nothing is written.
        if (!TryResolvePassword(out var password))
            return new(AutomaticBackupStatus.PasswordUnavailable);

        var result = await CreateService(password).RunAsync(cancellationToken).ConfigureAwait(false);
        // A null result means the service skipped the pass because the newest backup was still
        // inside the interval.
        return result is null ? new(AutomaticBackupStatus.NotDue) :
            result.UsedFallbackDirectory ? new(AutomaticBackupStatus.WrittenToFallbackDirectory, result.Path) :
            new(AutomaticBackupStatus.Written, result.Path);
    }

    /// <summary>
    /// Whether a pass now would write a backup: switched on, its password readable, and the newest
    /// backup older than the interval. The exit backup asks this before holding the window open.
    /// </summary>
    public Task<bool> IsDueAsync(CancellationToken cancellationToken = default)
        => IsEnabled && TryResolvePassword(out var password)
            ? CreateService(password).IsDueAsync(cancellationToken)
            : Task.FromResult(false);

    /// <summary>
    /// Builds a service from a freshly read snapshot of the settings, so it's never stored between
    /// passes — a setting change takes effect on the very next pass.
    /// </summary>
    private AutomaticBackupService CreateService(string? password)
        => new(
            _backup,
            _factory,
            new AutomaticBackupOptions(
                // Host-local, never a synced path — see AppSettingKeys.AutoBackupFolder.
                Directory: AutoBackupSettings.ResolveDirectory(_settings),
                FallbackDirectory: AutoBackupSettings.DefaultDirectory,
                MinInterval: AutoBackupSettings.ResolveMinInterval(_settings),
                MaxToKeep: AutoBackupSettings.ResolveMaxCount(_settings),
                IncludeDocumentFiles: _settings.Get<bool>(AppSettingKeys.AutoBackupIncludeDocumentFiles),
                Password: password));

    /// <summary>
    /// Resolves the protected password for an in-flight run. Success means either no password is set
    /// (automatic backups are plain) or the protected form was recovered — the only failed case is a
    /// stored password that can't be decrypted, which blocks the run rather than producing a bundle
    /// the user can never open.
    /// </summary>
    private bool TryResolvePassword(out string? password)
    {
        password = null;
        var protectedPassword = _settings.Get<string?>(AppSettingKeys.AutoBackupProtectedPassword);
        // No stored password means plain backups, which is a success with password left null.
        if (string.IsNullOrEmpty(protectedPassword))
            return true;

        // An empty result from Unprotect is treated as a failed decryption and blocks the run.
        password = _protector.Unprotect(protectedPassword);
        return !string.IsNullOrEmpty(password);
    }
}
