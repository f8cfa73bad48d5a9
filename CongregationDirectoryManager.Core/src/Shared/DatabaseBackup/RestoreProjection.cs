namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// The import summary presented before any commit: per-entry counts of what the backup contains
/// (<see cref="RestoreEntryProjection.Incoming"/>), how it would merge into the current database
/// (<see cref="RestoreEntryProjection.ToInsert"/>), and what it would skip
/// (<see cref="RestoreEntryProjection.ToSkip"/>).
/// </summary>
public sealed record RestoreProjection
{
    public required RestoreMode Mode { get; init; }

    /// <summary>
    /// One row per archive entry; the totals below are sums over these rows.
    /// </summary>
    public required IReadOnlyList<RestoreEntryProjection> Entries { get; init; }

    /// <summary>
    /// Totals are recomputed from Entries on each read, and an empty list gives zero for all three.
    /// </summary>
    public int TotalIncoming => Entries.Sum(e => e.Incoming);

    public int TotalToInsert => Entries.Sum(e => e.ToInsert);

    public int TotalToSkip => Entries.Sum(e => e.ToSkip);
}

/// <summary>
/// The import summary row for one entry.
/// </summary>
/// <param name="Entry">The entry's archive path, e.g. <c>"data/service-year-cards.ndjson"</c>.</param>
/// <param name="Incoming">Rows this entry contributes.</param>
/// <param name="ToInsert">Rows that would be written to the current database.</param>
/// <param name="ToSkip">Rows that would be left untouched.</param>
public sealed record RestoreEntryProjection(
    string Entry,
    int Incoming,
    int ToInsert,
    int ToSkip);
