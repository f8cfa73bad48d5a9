/*
 * Holds the congregation name, number and Kingdom Hall address, loading them from and saving them
 * to a settings store. Every value is trimmed on the way in and on the way out, and null becomes
 * an empty string.
 */
namespace CongregationDirectoryManager.Core.Features.Settings.Domain;

public sealed record CongregationProfile(string Name, string Number, string KingdomHallAddress)
{
    /// <summary>
    /// All three parts are empty, so HeaderLabel gives an empty string.
    /// </summary>
    public static CongregationProfile Empty { get; } = new("", "", "");

    /// <summary>
    /// Missing values come back as empty strings, never null.
    /// </summary>
    public static CongregationProfile Load(ISettingsStore settings)
    {
        ArgumentNullException.ThrowIfNull(settings);
        return new CongregationProfile(
            Name: Clean(settings.Get(AppSettingKeys.CongregationName)),
            Number: Clean(settings.Get(AppSettingKeys.CongregationNumber)),
            KingdomHallAddress: Clean(settings.Get(AppSettingKeys.KingdomHallAddress)));
    }

    /// <summary>
    /// Writes trimmed text, so " Name " is stored as "Name" and a later Load returns the cleaned
    /// value.
    /// </summary>
    public void Save(ISettingsStore settings)
    {
        ArgumentNullException.ThrowIfNull(settings);
        settings.Set(AppSettingKeys.CongregationName, Clean(Name));
        settings.Set(AppSettingKeys.CongregationNumber, Clean(Number));
        settings.Set(AppSettingKeys.KingdomHallAddress, Clean(KingdomHallAddress));
    }

    /// <summary>Name and number, trimmed and joined with a space; empty parts are skipped.</summary>
    public string HeaderLabel => string.Join(' ', new[] { Clean(Name), Clean(Number) }.Where(part => part.Length > 0));

    private static string Clean(string? value) => value?.Trim() ?? "";
}
