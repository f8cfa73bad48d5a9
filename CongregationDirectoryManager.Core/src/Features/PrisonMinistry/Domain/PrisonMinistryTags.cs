using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

/// <summary>The prison ministry's reserved canned tags. Seeded into the global tag
/// registry and applied/managed through the existing Tag system. The
/// "Zakład karny" tag is the facility link.</summary>
public static class PrisonMinistryTags
{
    /// <summary>The tag that links any picture or document to a facility.</summary>
    public const string FacilityTagName = "Zakład karny";

    /// <summary>Name → default hue (applied to colourless tags only — seeding
    /// never overwrites a colour the user changed).</summary>
    public static IReadOnlyList<(string Name, string Hex)> Predefined { get; } =
    [
        (FacilityTagName, "#8FA4FF"),
        ("Zgoda dyrekcji", "#5DD47E"),
        ("Lista osób uprawnionych", "#FFC457"),
        ("Korespondencja z zakładem", "#4CC2FF"),
        ("Sprawozdanie z zakładu", "#B58CFF"),
    ];

    /// <summary>Idempotent: creates each missing tag and sets its default hue only when
    /// the tag has none yet. Never touches tags or colours the user owns.</summary>
    public static void Seed(ITagService tags)
    {
        // Fails fast before any tag is created, so a null service never seeds partially.
        ArgumentNullException.ThrowIfNull(tags);
        foreach (var (name, hex) in Predefined)
        {
            // GetOrCreate makes repeated seeding safe: an existing tag is reused rather than
            // duplicated.
            var tag = tags.GetOrCreate(name);
            // Only a missing colour gets the default, so a hue the user chose survives every
            // reseed.
            if (tag.Color is null) tags.SetColor(tag.Id, hex);
        }
    }
}
