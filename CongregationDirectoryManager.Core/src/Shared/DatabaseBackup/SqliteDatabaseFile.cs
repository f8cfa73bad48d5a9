namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

using Microsoft.Data.Sqlite;

/// <summary>
/// File-level SQLite plumbing shared by the database services in this folder: connection-pool release,
/// move/delete, and derivable sibling paths.
/// </summary>
internal static class SqliteDatabaseFile
{
    /// <summary>
    /// The SQLite sidecar suffixes that can remain on disk next to a database file.
    /// </summary>
    private static readonly string[] Sidecars = ["-wal", "-shm", "-journal"];

    /// <summary>
    /// Releases SQLite's connection pools so no pooled connection holds the database file open before a
    /// raw move/delete.
    /// </summary>
    public static void ClearPools() => SqliteConnection.ClearAllPools();

    /// <summary>
    /// Moves a database file together with any sidecars, so a database never loses its rollback/WAL
    /// journal in transit.
    /// </summary>
    public static void Move(string source, string destination)
    {
        // The main file moves first, so if it throws, no sidecar has moved and the set stays
        // together at the source.
        File.Move(source, destination);

        foreach (string suffix in Sidecars)
        {
            string sidecarSource = source + suffix;
            // Sidecars are optional, and missing ones are skipped.
            if (File.Exists(sidecarSource))
            {
                File.Move(sidecarSource, destination + suffix);
            }
        }
    }

    /// <summary>
    /// Each file is tried on its own, so an IOException on one does not stop the rest from being
    /// deleted.
    /// </summary>
    public static void Delete(string path)
    {
        TryDelete(path);
        foreach (string suffix in Sidecars)
        {
            TryDelete(path + suffix);
        }
    }

    public static string BrokenPath(string databasePath) => databasePath + ".broken-" + Stamp();

    public static string PreRestorePath(string databasePath) => databasePath + ".pre-restore-" + Stamp();

    /// <summary>
    /// Millisecond resolution keeps sibling names distinct unless two calls fall in the same
    /// millisecond.
    /// </summary>
    private static string Stamp() => DateTime.UtcNow.ToString("yyyyMMddHHmmssfff");

    private static void TryDelete(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (IOException)
        {
            // Best-effort cleanup.
        }
    }
}
