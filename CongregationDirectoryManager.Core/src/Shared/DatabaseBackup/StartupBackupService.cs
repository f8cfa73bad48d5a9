using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Runs the automatic startup backup: takes a single .cdmbak point-in-time
/// snapshot using the existing <see cref="IDatabaseBackupService"/>, then
/// prunes old snapshots down to the retention cap.
/// </summary>
public sealed class StartupBackupService
{
    private readonly IDatabaseBackupService _backup;
    private readonly IDbContextFactory<CdmDbContext> _factory;
    private readonly string _backupsDirectory;
    private readonly TimeSpan _minInterval;
    private readonly int _maxToKeep;

    public StartupBackupService(
        IDatabaseBackupService backup,
        IDbContextFactory<CdmDbContext> factory,
        string backupsDirectory,
        TimeSpan minInterval,
        int maxToKeep)
    {
        ArgumentNullException.ThrowIfNull(backup);
        ArgumentNullException.ThrowIfNull(factory);
        ArgumentException.ThrowIfNullOrWhiteSpace(backupsDirectory);
        // maxToKeep must be at least 1, so Prune never deletes every snapshot; minInterval is not
        // checked here and a zero or negative value turns off throttling.
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(maxToKeep);

        _backup = backup;
        _factory = factory;
        _backupsDirectory = backupsDirectory;
        _minInterval = minInterval;
        _maxToKeep = maxToKeep;
    }

    /// <summary>
    /// Returns the path created, or <c>null</c> if skipped (empty/fresh
    /// install — nothing worth backing up) or throttled (a recent snapshot
    /// already exists). Never throws for the empty/throttle cases; only
    /// propagates genuine I/O failure to the caller.
    /// </summary>
    public async Task<string?> RunAsync(CancellationToken cancellationToken = default)
    {
        // The context is disposed before the backup runs so this count query holds no open
        // connection on the database during the snapshot.
        await using (CdmDbContext db = await _factory.CreateDbContextAsync(cancellationToken).ConfigureAwait(false))
        {
            bool hasPublishers = await db.Publishers.AnyAsync(cancellationToken).ConfigureAwait(false);
            if (!hasPublishers)
            {
                return null;
            }
        }

        // Creating the folder before the throttle check is harmless when it already exists.
        Directory.CreateDirectory(_backupsDirectory);

        if (IsThrottled())
        {
            return null;
        }

        // Millisecond UTC stamps sort in time order and keep two runs in the same second from
        // sharing a name.
        string target = Path.Combine(_backupsDirectory, $"auto-{DateTime.UtcNow:yyyyMMdd-HHmmss-fff}.cdmbak");

        await _backup.CreateBackupAsync(target, progress: null, new BackupOptions(false), cancellationToken)
            .ConfigureAwait(false);

        Prune();
        return target;
    }

    private bool IsThrottled()
    {
        if (_minInterval <= TimeSpan.Zero)
        {
            return false;
        }

        // With no snapshots the newest time is DateTime.MinValue, so the elapsed time is huge and
        // the run is never throttled.
        DateTime newest = EnumerateBackups()
            .Select(f => f.LastWriteTimeUtc)
            .DefaultIfEmpty(DateTime.MinValue)
            .Max();

        // File write time decides throttling, so copying or touching a snapshot changes it: with a
        // one-hour interval, a file written 59 minutes ago skips this run.
        return DateTime.UtcNow - newest < _minInterval;
    }

    private void Prune()
    {
        // keeps at most the N most recent snapshots; deletes the rest.
        foreach (FileInfo old in EnumerateBackups()
                     .OrderByDescending(f => f.LastWriteTimeUtc)
                     .Skip(_maxToKeep))
        {
            try
            {
                old.Delete();
            }
            catch (IOException)
            {
                // an outdated snapshot being locked by another process is fine
                // to ignore — it'll be handled in a later prune.
            }
        }
    }

    private List<FileInfo> EnumerateBackups()
    {
        var dir = new DirectoryInfo(_backupsDirectory);
        // Only files matching the auto- prefix are counted or pruned, so other files in the folder
        // are left alone.
        return dir.Exists ? dir.GetFiles("auto-*.cdmbak").ToList() : [];
    }
}
