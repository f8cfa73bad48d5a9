namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// The outcome of resetting the database to its freshly-migrated initial state
/// (<see cref="IDatabaseRecoveryService.ResetToInitialAsync"/>).
/// </summary>
public sealed record DatabaseResetResult
{
    /// <summary>The full path of the (now freshly created) database file.</summary>
    public required string DatabasePath { get; init; }

    /// <summary>The full path the previous database file was moved aside to (a
    /// <c>.broken-yyyyMMddHHmmssfff</c> sibling), or <c>null</c> when there was no previous file.</summary>
    public string? MovedAsidePath { get; init; }
}
