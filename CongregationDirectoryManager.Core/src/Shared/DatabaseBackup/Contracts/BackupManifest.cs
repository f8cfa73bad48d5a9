namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>
/// Contents for <c>manifest.json</c>, the outer envelope shown by the restore UI before
/// the user commits: which app version produced this archive, when, how many rows of each
/// table are inside, and whether the inner payload is encrypted.
/// </summary>
public sealed record BackupManifest
{
    /// <summary>Magic identifier recorded into the outer manifest so backup archives self-declare.</summary>
    public string Format { get; init; } = "cdm-backup";

    /// <summary>
    /// Schema version this archive's row format was emitted against. Bumping it signals a
    /// breaking change in the row format.
    /// </summary>
    public int BackupSchemaVersion { get; init; } = 6;

    /// <summary>App version the archive was created with, for the restore UI to show.</summary>
    public string AppVersion { get; init; } = "";

    /// <summary>UTC timestamp of the archive's creation.</summary>
    public DateTime CreatedAtUtc { get; init; }

    /// <summary>
    /// Per-table row counts, keyed on table name, shown to the user before any DB change happens.
    /// </summary>
    public IReadOnlyDictionary<string, int> RowCounts { get; init; } = new Dictionary<string, int>();

    /// <summary>Either "none" (plaintext inner payload) or the name of the encryption scheme used.</summary>
    public string Encryption { get; init; } = "none";

    /// <summary>SHA-256 of the inner NDJSON stream; empty when not computed.</summary>
    public string ContentSha256 { get; init; } = "";
}
