using System.Text.RegularExpressions;

using Lucene.Net.Analysis;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Util;

namespace CongregationDirectoryManager.Core.Features.Documents.Application.Search;

/// <summary>
/// Tłumaczy zapytanie wpisane przez użytkownika (składnię Lucene)
/// na zapytanie indeksu. Polskie aliasy pól nie są obsługiwane przez
/// QueryParser Lucene.NET, dlatego są tłumaczone na nazwy pól indeksu
/// przed parsowaniem.
/// </summary>
public static partial class SearchQueryBuilder
{
    /// <summary>
    /// Weights per index field for the parser. Raw and folded variants of a field share one weight,
    /// so a hit in either scores the same. A title hit counts three times a content hit.
    /// </summary>
    private static readonly IDictionary<string, float> FieldBoosts =
        new Dictionary<string, float>(StringComparer.Ordinal)
        {
            ["content"] = 1f,
            ["content_folded"] = 1f,
            ["title"] = 3f,
            ["title_folded"] = 3f,
            ["notes"] = 1f,
            ["notes_folded"] = 1f,
            ["tags_text"] = 2f,
            ["person_text"] = 1f,
            ["person_text_folded"] = 1f,
        };

    /// <summary>
    /// With AND, every bare term must match: "a b" finds only documents containing both a and b.
    /// </summary>
    private const Operator DefaultOperator = Operator.AND;

    public static string TranslateAliases(string raw)
    {
        // A null input gives an empty string. Blank input is returned unchanged without running
        // any rewrite.
        if (string.IsNullOrWhiteSpace(raw))
        {
            return raw ?? string.Empty;
        }

        // data:[lo DO hi]
        var s = DateRangeRegex().Replace(raw, m =>
            "date:[" +
            $"{NormalizeDateBound(m.Groups["lo"].Value)} TO {NormalizeDateBound(m.Groups["hi"].Value)}]");

        // Samodzielne [lo DO hi] bez prefiksu pola.
        s = BracketDoRegex().Replace(s, m => $"[{m.Groups[1].Value} TO {m.Groups[2].Value}]");

        // tag:"tekst" i tag:tekst
        s = TagQuotedRegex().Replace(s, m =>
            "tag:\"" + CongregationDirectoryManager.Core.Shared.DiacriticFolding.Fold(m.Groups[1].Value) + "\"");
        // This must run after the quoted rule. Its class rejects a leading quote, so an already
        // rewritten tag:"..." is not rewritten again.
        s = TagBareRegex().Replace(s, m =>
            "tag:" + CongregationDirectoryManager.Core.Shared.DiacriticFolding.Fold(m.Groups[1].Value));

        // zakład: (z diakrytykiem i bez) jest aliasem osoba:.
        s = FacilityAliasRegex().Replace(s, "osoba:");

        // osoba:"Tekst" i osoba:Tekst — zapytanie do obu wariantów pola
        // (surowego i bez diakrytyków).
        s = PersonQuotedRegex().Replace(s, m =>
            $"(person_text:\"{m.Groups[1].Value}\" OR " +
            $"person_text_folded:\"{m.Groups[1].Value}\")");
        // Runs after the zakład: rewrite so that alias gets the same two-field expansion. The
        // parentheses make the default AND apply to the OR group as a whole.
        s = PersonBareRegex().Replace(s, m =>
            $"(person_text:{m.Groups[1].Value} OR " +
            $"person_text_folded:{m.Groups[1].Value})");

        // Polskie aliasy pól tytułu, treści i notatek.
        s = s.Replace("tytuł:", "title:", StringComparison.OrdinalIgnoreCase)
             .Replace("tytul:", "title:", StringComparison.OrdinalIgnoreCase)
             .Replace("treść:", "content:", StringComparison.OrdinalIgnoreCase)
             .Replace("tresc:", "content:", StringComparison.OrdinalIgnoreCase)
             .Replace("notatki:", "notes:", StringComparison.OrdinalIgnoreCase);
        return s;
    }

    /// <summary>
    /// <see cref="MultiFieldQueryParser"/> skonfigurowany na pola
    /// <see cref="SearchFields.QueryFields"/>: domyślny operator AND,
    /// wagi (treść ×1, tytuł ×3, notatki ×1, tag ×2, osoba ×1),
    /// bez wildcardu z przodu.
    /// </summary>
    /// <param name="perFieldAnalyzer">
    /// Analizator dobierany per pole.
    /// </param>
    public static MultiFieldQueryParser CreateParser(Analyzer perFieldAnalyzer)
    {
        // Checked here as well as in Parse because this method is public.
        ArgumentNullException.ThrowIfNull(perFieldAnalyzer);

        // A new parser is built per call because Lucene query parsers are not thread-safe.
        var parser = new MultiFieldQueryParser(
            LuceneVersion.LUCENE_48,
            SearchFields.QueryFields,
            perFieldAnalyzer,
            FieldBoosts)
        {
            DefaultOperator = DefaultOperator,
            AllowLeadingWildcard = false,
        };
        return parser;
    }

    /// <summary>
    /// Parsuje zapytanie. Przy błędzie składni zapytanie jest parsowane
    /// ponownie po przepuszczeniu przez <see cref="QueryParserBase.Escape"/>.
    /// </summary>
    public static ParsedTextQuery Parse(string rawText, Analyzer perFieldAnalyzer)
    {
        ArgumentNullException.ThrowIfNull(rawText);
        ArgumentNullException.ThrowIfNull(perFieldAnalyzer);

        // Aliases are translated first because the parser knows only the index field names.
        var translated = TranslateAliases(rawText);
        var parser = CreateParser(perFieldAnalyzer);
        try
        {
            var query = parser.Parse(translated)!;
            return new ParsedTextQuery(query, false, query.ToString() ?? string.Empty);
        }
        catch (ParseException)
        {
            // Escaping makes field prefixes, ranges and operators literal, including the ones
            // produced by translation. The flag is then true. If this second parse fails too, the
            // exception propagates.
            var query = parser.Parse(QueryParserBase.Escape(translated))!;
            return new ParsedTextQuery(query, true, query.ToString() ?? string.Empty);
        }
    }

    /// <summary>
    /// DateRangeRegex admits only "*", YYYY-MM-DD and DD.MM.YYYY, so the fallback arms keep a value
    /// unchanged. The compact form sorts as text in date order.
    /// </summary>
    private static string NormalizeDateBound(string value) => value switch
    {
        "*" => "*",
        // YYYY-MM-DD → YYYYMMDD; DD.MM.YYYY → YYYYMMDD.
        _ when value.Length == 10 && value[4] == '-' && value[7] == '-' => value.Replace("-", string.Empty),
        _ when value.Length == 10 && value[2] == '.' && value[5] == '.' => value.Split('.') switch
        {
            [var d, var m, var y] => y + m + d,
            _ => value,
        },
        _ => value,
    };

    /// <summary>
    /// Alias prefixes match in any case, such as "Osoba:" or "DATA:". CultureInvariant makes this
    /// independent of the current culture.
    /// </summary>
    private const System.Text.RegularExpressions.RegexOptions AliasOptions =
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

    /// <summary>
    /// Both bounds are required. DO is the range keyword the user types and it becomes Lucene's TO.
    /// </summary>
    [GeneratedRegex(@"data:\[\s*(?<lo>\*|\d{4}-\d{2}-\d{2}|\d{2}\.\d{2}\.\d{4})\s+DO\s+(?<hi>\*|\d{4}-\d{2}-\d{2}|\d{2}\.\d{2}\.\d{4})\s*\]", AliasOptions)]
    private static partial Regex DateRangeRegex();

    /// <summary>
    /// Runs after the date rule, whose output already says TO. This handles [a DO b] for any other
    /// field.
    /// </summary>
    [GeneratedRegex(@"\[\s*(\S+)\s+DO\s+(\S+)\s*\]", AliasOptions)]
    private static partial Regex BracketDoRegex();

    [GeneratedRegex(@"tag:""([^""]*)""", AliasOptions)]
    private static partial Regex TagQuotedRegex();

    /// <summary>
    /// A leading quote is rejected so the text of a quoted tag is never matched here.
    /// </summary>
    [GeneratedRegex(@"tag:([^\s""]+)", AliasOptions)]
    private static partial Regex TagBareRegex();

    [GeneratedRegex(@"osoba:""([^""]*)""", AliasOptions)]
    private static partial Regex PersonQuotedRegex();

    [GeneratedRegex(@"osoba:([^\s"")]+)", AliasOptions)]
    private static partial Regex PersonBareRegex();

    /// <summary>
    /// \b stops a longer word that merely ends in these letters from being rewritten.
    /// </summary>
    [GeneratedRegex(@"\bzak(?:ł|l)ad:", AliasOptions)]
    private static partial Regex FacilityAliasRegex();
}
