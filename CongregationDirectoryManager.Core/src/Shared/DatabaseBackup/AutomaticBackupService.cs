using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Takes a timestamped local safety copy of the database, on demand. This replaces the automatic copies
/// that cloud sync used to take — turning sync off means the user is in charge of backups, and a <c>.db</c>
/// Dropbox or OneDrive saw was corruption risk rather than protection anyway.
/// </summary>
/// <remarks>
/// <para>
/// The service deliberately knows nothing about <c>ISettingsStore</c> or the desktop UI. Whoever triggers a
/// backup reads the relevant settings themselves and constructs an <see cref="AutomaticBackupOptions"/>
/// snapshot — this keeps the service trivially testable, and means nothing in it depends on a context that
/// lives for hours. In that trigger-agnostic role it has since fed both the background trigger and the
/// on-demand "Back up now" action.
/// </para>
/// <para>
/// <b>Schema check — deliberately absent.</b> <see cref="IDatabaseBackupService.CreateBackupAsync"/> checks
/// the schema version before it backs up, and a safety copy is the one place that check is most tempting:
/// refuse to back up an incompatible database. It's wrong here. This context was opened moments ago and the
/// app is running normally, so the version always matches and the check could never fire. The older app a
/// check would protect against was *newer* than this database; it doesn't open a backup we made.
/// The check earns its keep on a *user-initiated* backup being carried somewhere else — see
/// complexities-and-future.md — and for an automatic one entering the account directory, where the backup
/// can cross to a differently-versioned install.
/// </para>
/// </remarks>
public sealed class AutomaticBackupService
{
    private readonly IDatabaseBackupService _backup;
    private readonly IDbContextFactory<CdmDbContext> _factory;
    private readonly AutomaticBackupOptions _options;

    public AutomaticBackupService(
        IDatabaseBackupService backup,
        IDbContextFactory<CdmDbContext> factory,
        AutomaticBackupOptions options)
    {
        ArgumentNullException.ThrowIfNull(backup);
        ArgumentNullException.ThrowIfNull(factory);
        ArgumentNullException.ThrowIfNull(options);
        // Both folders must be non-blank here, because RunInAsync creates and enumerates them
        // without further checks.
        ArgumentException.ThrowIfNullOrWhiteSpace(options.Directory);
        ArgumentException.ThrowIfNullOrWhiteSpace(options.FallbackDirectory);
        // Zero would let Prune skip nothing and delete every auto backup, including the one just
        // written.
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(options.MaxToKeep);

        _backup = backup;
        _factory = factory;
        _options = options;
    }

    /// <summary>
    /// Performs one pass: writes a backup into the configured folder, or into the fallback when the
    /// configured one can't be used. Returns null when nothing was written — an empty database has
    /// nothing worth backing up, and a pass inside the minimum interval is throttled.
    /// </summary>
    public async Task<AutomaticBackupResult?> RunAsync(CancellationToken cancellationToken = default)
    {
        await using (var db = await _factory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false))
        {
            if (!await db.Publishers.AnyAsync(cancellationToken).ConfigureAwait(false))
                return null;
        }

        try
        {
            var path = await RunInAsync(_options.Directory, cancellationToken).ConfigureAwait(false);
            return path is null ? null : new AutomaticBackupResult(path, UsedFallbackDirectory: false);
        }
        catch (Exception ex) when (HasDistinctFallback && ex is IOException or UnauthorizedAccessException)
        {
            var path = await RunInAsync(_options.FallbackDirectory, cancellationToken).ConfigureAwait(false);
            return path is null ? null : new AutomaticBackupResult(path, UsedFallbackDirectory: true);
        }
    }

    /// <summary>Whether <see cref="RunAsync"/> would write a backup now: there is data and no recent backup.</summary>
    public async Task<bool> IsDueAsync(CancellationToken cancellationToken = default)
    {
        await using var db = await _factory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false);
        return await db.Publishers.AnyAsync(cancellationToken).ConfigureAwait(false) && !IsThrottled(_options.Directory);
    }

    /// <summary>
    /// True when there's somewhere genuinely different to fall back to — the configured folder is distinct
    /// from the fallback. Under the default configuration there isn't: the two are the same folder, which is
    /// the common case and the one that must not produce a spurious warning.
    /// </summary>
    private bool HasDistinctFallback
        => !string.Equals(
            Path.GetFullPath(_options.Directory),
            Path.GetFullPath(_options.FallbackDirectory),
            StringComparison.OrdinalIgnoreCase);

    private async Task<string?> RunInAsync(string directory, CancellationToken cancellationToken)
    {
        // Created before the throttle check so a missing folder is made once and enumeration sees
        // it as empty.
        Directory.CreateDirectory(directory);

        if (IsThrottled(directory))
            return null;

        // Milliseconds in the name keep two passes in the same second from colliding, and the UTC,
        // fixed-width form sorts by name in time order, e.g. auto-20240102-030405-006.cdmbak.
        var timestamp = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff");
        var path = Path.Combine(directory, $"auto-{timestamp}.cdmbak");

        // The service's schema check is skipped on purpose — see the class remarks.
        await _backup.CreateBackupAsync(
            path,
            _options.Password,
            new BackupOptions(_options.IncludeDocumentFiles),
            cancellationToken).ConfigureAwait(false);

        // Pruning runs only after the new file exists, so the count kept always includes it.
        Prune(directory);

        return path;
    }

    /// <summary>
    /// True when the newest automatic backup is still inside the minimum interval, so no new one is due.
    /// When the folder holds nothing, one is due.
    /// </summary>
    private bool IsThrottled(string directory)
    {
        // A zero or negative interval disables throttling, so every pass writes a backup.
        if (_options.MinInterval <= TimeSpan.Zero)
            return false;

        // With no auto files the newest is DateTime.MinValue, so the difference far exceeds any
        // interval and a backup is due.
        var newest = EnumerateBackups(directory)
            .Select(f => f.LastWriteTimeUtc)
            .DefaultIfEmpty(DateTime.MinValue)
            .Max();
        return DateTime.UtcNow - newest < _options.MinInterval;
    }

    /// <summary>
    /// Deletes the oldest automatic backups beyond <see cref="AutomaticBackupOptions.MaxToKeep"/>. Only
    /// <c>auto-</c> files are considered, so a deliberate named backup a user has kept alongside them is
    /// never touched. An undeletable file is skipped rather than failing the backup that just succeeded.
    /// </summary>
    private void Prune(string directory)
    {
        // Newest first, then skip MaxToKeep; with MaxToKeep 5 and 7 files, the two oldest by write
        // time are deleted.
        var excess = EnumerateBackups(directory)
            .OrderByDescending(f => f.LastWriteTimeUtc)
            .Skip(_options.MaxToKeep);

        foreach (var old in excess)
        {
            try
            {
                old.Delete();
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // Held open or read-only — leave it; a later run will clear it out.
            }
        }
    }

    /// <summary>
    /// The automatic backups in <paramref name="directory"/>, or an empty list when the folder doesn't
    /// exist — a cloud folder the user hasn't downloaded yet is legitimately absent, and that must read as
    /// "none here" rather than an error.
    /// </summary>
    private static List<FileInfo> EnumerateBackups(string directory)
    {
        try
        {
            var info = new DirectoryInfo(directory);
            // Only the auto-*.cdmbak pattern is matched, so a user's own named backups in the same
            // folder never count toward throttling or pruning.
            return info.Exists ? [.. info.GetFiles("auto-*.cdmbak")] : [];
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return [];
        }
    }
}
