using System.Text.Json.Nodes;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

/// <summary>
/// Reshapes the raw rows of a backup written at <see cref="FromVersion"/> into the next version's
/// shape, before they are materialised into the DTOs.
/// </summary>
public interface IBackupUpgrader
{
    int FromVersion { get; }

    /// <summary>Upgrades the rows in place, keyed by archive entry name.</summary>
    void Upgrade(IDictionary<string, List<JsonObject>> entries);
}
