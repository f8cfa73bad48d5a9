using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>
/// Shared JSON serializer options for the streamed NDJSON payload and the outer manifest. Writer
/// and reader must use the same options or round-tripping will misbehave -- the enum converter
/// in particular.
/// </summary>
public static class BackupJson
{
    /// <summary>
    /// Streamed NDJSON row options. Compact output, one record per line.
    /// </summary>
    public static readonly JsonSerializerOptions Rows = new()
    {
        WriteIndented = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        Converters =
        {
            // Enums are written as strings instead of numbers so the rows stay human-readable.
            new JsonStringEnumConverter()
        }
    };

    /// <summary>
    /// Options for the indented manifest. Kept separate from <see cref="Rows"/> in case either
    /// grows converters or custom naming later.
    /// </summary>
    public static readonly JsonSerializerOptions Manifest = new()
    {
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        Converters =
        {
            new JsonStringEnumConverter()
        }
    };
}
