/*
 * Rewrites in place the parsed rows of the service-year and inactive card entries, turning each
 * month's boolean Illness and Vacation flags into IllnessDays and VacationDays counts. It reports
 * FromVersion 1 and changes only these two entries.
 */
namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup;

using System.Text.Json.Nodes;

/// <summary>
/// Upgrades the oldest supported backup shape: monthly records in card entries that still carried the
/// boolean <c>Illness</c>/<c>Vacation</c> flags instead of the <c>IllnessDays</c>/<c>VacationDays</c>
/// counts.
/// </summary>
public sealed class V1MonthlyRecordDaysUpgrader : IBackupUpgrader
{
    public int FromVersion => 1;

    public void Upgrade(IDictionary<string, List<JsonObject>> entries)
    {
        UpgradeCards(entries, "data/service-year-cards.ndjson");
        UpgradeCards(entries, "data/inactive-cards.ndjson");
    }

    private static void UpgradeCards(IDictionary<string, List<JsonObject>> entries, string entryName)
    {
        // A backup without this entry is left as it is.
        if (!entries.TryGetValue(entryName, out List<JsonObject>? cards))
        {
            return;
        }

        foreach (JsonObject card in cards)
        {
            // Cards without a Months array and months that are not objects are skipped unchanged.
            if (card["Months"] is not JsonArray months)
            {
                continue;
            }

            foreach (JsonNode? month in months)
            {
                if (month is not JsonObject monthObject)
                {
                    continue;
                }

                ConvertFlagToDays(monthObject, flagName: "Illness", daysName: "IllnessDays");
                ConvertFlagToDays(monthObject, flagName: "Vacation", daysName: "VacationDays");
            }
        }
    }

    private static void ConvertFlagToDays(JsonObject month, string flagName, string daysName)
    {
        // Only a true flag sets days to 1. A flag that is false, null or missing is just removed,
        // so {"Illness":true,"Vacation":false} becomes {"IllnessDays":1}.
        bool set = month[flagName]?.GetValue<bool>() == true;

        // An already-upgraded month with no flag keeps its existing day counts, because Remove
        // finds nothing and set stays false.
        month.Remove(flagName);
        if (set)
        {
            month[daysName] = 1;
        }
    }
}
