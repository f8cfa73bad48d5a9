/*
 * Opens a backup zip, decrypting it into memory first when it is password-protected, and turns it
 * into a BackupArchive. The public ReadAsync overloads feed the internal one, which checks the
 * path and turns compression-level InvalidDataException into InvalidBackupException.
 * ReadContainerAsync picks the file or in-memory source. ReadFromArchiveAsync then validates the
 * manifest and reads every NDJSON table named in DataEntries as raw JSON objects. It runs the
 * upgraders over that shared dictionary in ascending FromVersion order, and only afterwards
 * deserialises each table into DTOs. Document attachments come back only as entry names, because
 * the zip is disposed once reading finishes.
 */
using System.IO.Compression;
using static CongregationDirectoryManager.Core.Shared.DatabaseBackup.BackupEncryption;
using System.Text.Json;
using System.Text.Json.Nodes;
using CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Reads a backup container.
/// Data rows are read as raw <see cref="JsonObject"/>s and run through the
/// registered <see cref="IBackupUpgrader"/>s before being materialised into
/// the strongly-typed DTOs.
/// </summary>
public static partial class BackupReader
{
    /// <summary>
    /// Reads a backup with the app's registered upgraders. An encrypted
    /// backup throws <see cref="BackupPasswordRequiredException"/> unless a
    /// password is supplied.
    /// </summary>
    public static Task<BackupArchive> ReadAsync(string backupPath, CancellationToken cancellationToken = default) =>
        ReadAsync(backupPath, BackupUpgrades.Production, null, cancellationToken);

    /// <summary>
    /// Reads a backup, decrypting it first when it has been password-protected.
    /// </summary>
    public static Task<BackupArchive> ReadAsync(string backupPath, string? password, CancellationToken cancellationToken = default) =>
        ReadAsync(backupPath, BackupUpgrades.Production, password, cancellationToken);

    /// <summary>
    /// Reads a backup using explicit upgraders.
    /// </summary>
    internal static async Task<BackupArchive> ReadAsync(
        string backupPath,
        IReadOnlyList<IBackupUpgrader> upgraders,
        string? password = null,
        CancellationToken cancellationToken = default)
    {
        // Null, empty or whitespace paths fail with an ArgumentException before any file access,
        // so they never become InvalidBackupException.
        ArgumentException.ThrowIfNullOrWhiteSpace(backupPath);

        // A missing path, or one naming a directory, is reported as InvalidBackupException here
        // rather than failing later when the zip is opened.
        if (!File.Exists(backupPath))
        {
            throw new InvalidBackupException($"Backup file not found: {backupPath}");
        }

        // A truncated or corrupt container surfaces as InvalidDataException
        // inside System.IO.Compression — map it onto the friendly contract so
        // callers handle one exception type.
        try
        {
            // Only InvalidDataException is translated; InvalidBackupException,
            // BackupPasswordRequiredException and cancellation thrown further down reach the
            // caller unchanged.
            return await ReadContainerAsync(backupPath, upgraders, password, cancellationToken).ConfigureAwait(false);
        }
        catch (InvalidDataException ex)
        {
            throw new InvalidBackupException($"The backup file is damaged and cannot be read ({ex.Message})", ex);
        }
    }

    private static async Task<BackupArchive> ReadContainerAsync(
        string backupPath,
        IReadOnlyList<IBackupUpgrader> upgraders,
        string? password,
        CancellationToken cancellationToken)
    {
        // The encryption check comes first so an encrypted file is never handed to
        // ZipFile.OpenRead; a null or empty password stops here before the file body is read.
        if (await IsEncryptedAsync(backupPath, cancellationToken).ConfigureAwait(false))
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new BackupPasswordRequiredException();
            }

            // The encrypted zip is decrypted fully into memory and opened from there.
            var encryptedBytes = await File.ReadAllBytesAsync(backupPath, cancellationToken).ConfigureAwait(false);
            var zipBytes = BackupEncryption.Decrypt(encryptedBytes, password);
            // The stream and archive live only for this branch and are disposed when the method
            // returns, after ReadFromArchiveAsync has copied what it needs into the result.
            using var ms = new MemoryStream(zipBytes);
            using var memoryZip = new ZipArchive(ms, ZipArchiveMode.Read);
            return await ReadFromArchiveAsync(memoryZip, upgraders, cancellationToken).ConfigureAwait(false);
        }

        // The unencrypted path reads straight from disk without buffering the whole file.
        using var zip = ZipFile.OpenRead(backupPath);
        return await ReadFromArchiveAsync(zip, upgraders, cancellationToken).ConfigureAwait(false);
    }

    private static async Task<BackupArchive> ReadFromArchiveAsync(
        ZipArchive archive,
        IReadOnlyList<IBackupUpgrader> upgraders,
        CancellationToken cancellationToken)
    {
        var manifest = await ReadManifestAsync(archive, cancellationToken).ConfigureAwait(false);

        // The comparison is ordinal, so the marker must match exactly, including case; a missing
        // Format value also fails here.
        if (!string.Equals(manifest.Format, "cdm-backup", StringComparison.Ordinal))
        {
            throw new InvalidBackupException($"Not a CDM backup (format marker was '{manifest.Format}').");
        }

        // 6 is the newest schema this reader accepts: a manifest at version 6 continues, while
        // version 7 is refused. No lower bound is checked here; older versions are left to the
        // upgraders.
        if (manifest.BackupSchemaVersion > 6)
        {
            throw new InvalidBackupException(
                $"This backup (schema version {manifest.BackupSchemaVersion}) is newer than this app supports " +
                $"(version {6}). Update the app to restore it.");
        }

        var entries = ReadRawEntries(archive);
        // Upgraders must run before Materialize because they rewrite the raw rows in the shared
        // dictionary, so DTO deserialisation sees only upgraded rows.
        ApplyUpgraders(entries, manifest.BackupSchemaVersion, upgraders);

        // Each property reads its table by the same key that DataEntries seeded, so a table absent
        // from the zip becomes an empty list.
        var data = new BackupData
        {
            ServiceYears = Materialize<ServiceYearDto>(entries, "data/service-years.ndjson"),
            Publishers = Materialize<PublisherDto>(entries, "data/publishers.ndjson"),
            ServiceGroups = Materialize<ServiceGroupDto>(entries, "data/service-groups.ndjson"),
            ServiceYearCards = Materialize<ServiceYearCardDto>(entries, "data/service-year-cards.ndjson"),
            InactiveCards = Materialize<InactiveCardDto>(entries, "data/inactive-cards.ndjson"),
            InactiveGroupAssignments = Materialize<InactiveGroupAssignmentDto>(entries, "data/inactive-group-assignments.ndjson"),
            PioneerAnalyses = Materialize<PioneerAnalysisDto>(entries, "data/pioneer-analyses.ndjson"),
            MeetingAttendance = Materialize<MeetingAttendanceDto>(entries, "data/meeting-attendance.ndjson"),
            MonthlyAttendanceOverrides = Materialize<MonthlyAttendanceOverrideDto>(entries, "data/monthly-attendance-overrides.ndjson"),
            CircuitOverseer = Materialize<CircuitOverseerDto>(entries, "data/circuit-overseer.ndjson"),
            Outsiders = Materialize<OutsiderDto>(entries, "data/outsiders.ndjson"),
            OutsiderContactPeriods = Materialize<OutsiderContactPeriodDto>(entries, "data/outsider-contact-periods.ndjson"),
            Tags = Materialize<TagDto>(entries, "data/tags.ndjson"),
            Documents = Materialize<DocumentDto>(entries, "data/documents.ndjson"),
            ExternalPublishers = Materialize<ExternalPublisherDto>(entries, "data/external-publishers.ndjson"),
            PrisonFacilities = Materialize<PrisonFacilityDto>(entries, "data/prison-facilities.ndjson"),
        };

        // FileEntries holds names only; the archive behind them is disposed by ReadContainerAsync
        // once this returns.
        return new BackupArchive
        {
            Manifest = manifest,
            Data = data,
            FileEntries = ReadFileEntryNames(archive),
        };
    }

    private static List<string> ReadFileEntryNames(ZipArchive archive)
    {
        var names = new List<string>();

        foreach (var entry in archive.Entries)
        {
            // The prefix match is ordinal and case-sensitive, and a directory entry carrying this
            // prefix would also be listed.
            if (entry.FullName.StartsWith("files/documents/", StringComparison.Ordinal))
            {
                names.Add(entry.FullName);
            }
        }

        return names;
    }

    private static void ApplyUpgraders(
        IDictionary<string, List<JsonObject>> entries,
        int fromVersion,
        IReadOnlyList<IBackupUpgrader> upgraders)
    {
        // Suppose a version-4 backup has upgraders for FromVersion 2 through 5: only the 4 and 5
        // upgraders run, in that order. A version-6 backup runs none, and an upgrader with
        // FromVersion 6 or higher is never picked. Upgraders that share a FromVersion all run,
        // keeping their list order because OrderBy is stable.
        var applicable = upgraders
            .Where(u => u.FromVersion >= fromVersion && u.FromVersion < 6)
            .OrderBy(u => u.FromVersion);

        foreach (var upgrader in applicable)
        {
            upgrader.Upgrade(entries);
        }
    }

    /// <summary>
    /// This fixed table list drives ReadRawEntries, which gives every name a key; Materialize's
    /// dictionary indexer relies on those keys being present.
    /// </summary>
    private static readonly string[] DataEntries =
    [
        "data/service-years.ndjson",
        "data/publishers.ndjson",
        "data/service-groups.ndjson",
        "data/service-year-cards.ndjson",
        "data/inactive-cards.ndjson",
        "data/inactive-group-assignments.ndjson",
        "data/pioneer-analyses.ndjson",
        "data/meeting-attendance.ndjson",
        "data/monthly-attendance-overrides.ndjson",
        "data/circuit-overseer.ndjson",
        "data/outsiders.ndjson",
        "data/outsider-contact-periods.ndjson",
        "data/tags.ndjson",
        "data/documents.ndjson",
        "data/external-publishers.ndjson",
        "data/prison-facilities.ndjson",
    ];

    private static Dictionary<string, List<JsonObject>> ReadRawEntries(ZipArchive archive)
    {
        var result = new Dictionary<string, List<JsonObject>>(StringComparer.Ordinal);

        foreach (var entryName in DataEntries)
        {
            result[entryName] = ReadRawRows(archive, entryName);
        }

        return result;
    }

    private static List<JsonObject> ReadRawRows(ZipArchive archive, string entryName)
    {
        var rows = new List<JsonObject>();

        var entry = archive.GetEntry(entryName);
        // A missing entry yields an empty list instead of an error, so a zip without a given table
        // still loads with that table empty.
        if (entry is null)
        {
            return rows;
        }

        using var reader = new StreamReader(entry.Open());
        // Each non-empty line holds one JSON value. Lines that parse to anything other than an
        // object, such as an array, a number or a literal null, are dropped silently.
        while (reader.ReadLine() is { } line)
        {
            if (line.Length == 0)
            {
                continue;
            }

            var node = JsonNode.Parse(line);
            if (node is JsonObject obj)
            {
                rows.Add(obj);
            }
        }

        return rows;
    }

    private static List<T> Materialize<T>(IDictionary<string, List<JsonObject>> entries, string entryName)
    {
        var result = new List<T>();

        foreach (var row in entries[entryName])
        {
            // Rows use the BackupJson.Rows options, which are separate from the manifest's, and
            // any row that deserialises to null is skipped.
            var dto = row.Deserialize<T>(BackupJson.Rows);
            if (dto is not null)
            {
                result.Add(dto);
            }
        }

        return result;
    }

    private static async Task<BackupManifest> ReadManifestAsync(ZipArchive archive, CancellationToken cancellationToken)
    {
        // Without manifest.json the zip is not treated as a backup at all, so no data entries are
        // read.
        var entry = archive.GetEntry("manifest.json")
            ?? throw new InvalidBackupException("Backup is missing manifest.json.");

        await using var stream = entry.Open();
        var manifest = await JsonSerializer
            .DeserializeAsync<BackupManifest>(stream, BackupJson.Manifest, cancellationToken)
            .ConfigureAwait(false);

        // A manifest holding the JSON literal null deserialises to null and is reported the same
        // way as an invalid one.
        return manifest ?? throw new InvalidBackupException("Backup manifest.json is empty or invalid.");
    }
}
