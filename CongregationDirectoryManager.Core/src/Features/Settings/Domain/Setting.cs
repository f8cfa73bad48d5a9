/*
 * Builds typed setting definitions that turn values into stored text and back. Each Setting
 * factory supplies a serializer and a parser. SettingDefinition calls the parser with its own
 * default as the fallback, so null or unparsable text yields the default instead of throwing.
 */
using System.Globalization;

namespace CongregationDirectoryManager.Core.Features.Settings.Domain;

public static class Setting
{
    /// <summary>
    /// Stored text is returned as is, so an empty string stays empty. Only null falls back to the
    /// default.
    /// </summary>
    public static SettingDefinition<string?> String(string key, string? defaultValue = null)
        => new(key, defaultValue, serialize: value => value!, deserialize: (raw, fallback) => raw ?? fallback);

    /// <summary>
    /// Writes the member name. Parsing ignores case, so upper- and lower-case spellings of a member
    /// read the same, and text matching no member gives the default.
    /// </summary>
    public static SettingDefinition<TEnum> Enum<TEnum>(string key, TEnum defaultValue) where TEnum : struct, Enum
        => new(
            key,
            defaultValue,
            serialize: value => value.ToString(),
            deserialize: (raw, fallback) => System.Enum.TryParse<TEnum>(raw, ignoreCase: true, out TEnum parsed) ? parsed : fallback);

    /// <summary>
    /// Writes lowercase "true" or "false". bool.TryParse also accepts other casings of those words.
    /// </summary>
    public static SettingDefinition<bool> Bool(string key, bool defaultValue = false)
        => new(
            key,
            defaultValue,
            serialize: value => value ? "true" : "false",
            deserialize: (raw, fallback) => bool.TryParse(raw, out bool parsed) ? parsed : fallback);

    /// <summary>
    /// Invariant culture keeps the text the same in every user locale. Text too large for int, such
    /// as "3000000000", fails TryParse and returns the default.
    /// </summary>
    public static SettingDefinition<int> Int(string key, int defaultValue = 0)
        => new(
            key,
            defaultValue,
            serialize: value => value.ToString(CultureInfo.InvariantCulture),
            deserialize: (raw, fallback) => int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed) ? parsed : fallback);

    public static SettingDefinition<long> Long(string key, long defaultValue = 0L)
        => new(
            key,
            defaultValue,
            serialize: value => value.ToString(CultureInfo.InvariantCulture),
            deserialize: (raw, fallback) => long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out long parsed) ? parsed : fallback);
}

/// <summary>
/// Holds one setting's key, default value and conversion delegates. All of these are read-only
/// after construction.
/// </summary>
public sealed class SettingDefinition<T>
{
    private readonly Func<T, string> _serialize;
    private readonly Func<string?, T, T> _deserialize;

    /// <summary>
    /// Rejects a null or empty key and null delegates up front. Because the fields are readonly,
    /// Serialize and Deserialize never call a null delegate.
    /// </summary>
    public SettingDefinition(string key, T defaultValue, Func<T, string> serialize, Func<string?, T, T> deserialize)
    {
        ArgumentException.ThrowIfNullOrEmpty(key);
        ArgumentNullException.ThrowIfNull(serialize);
        ArgumentNullException.ThrowIfNull(deserialize);

        Key = key;
        DefaultValue = defaultValue;
        _serialize = serialize;
        _deserialize = deserialize;
    }

    public string Key { get; }

    public T DefaultValue { get; }

    public string Serialize(T value) => _serialize(value);

    /// <summary>
    /// Always passes DefaultValue as the fallback, so each parsing lambda only decides whether raw
    /// is usable.
    /// </summary>
    public T Deserialize(string? raw) => _deserialize(raw, DefaultValue);
}
