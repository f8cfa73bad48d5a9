/*
 * Turns a parsed Lucene query into a list of word predicates once, in the constructor, and then
 * splits any text into plain and hit segments by testing each word against them. Query terms and
 * words are both folded and lower-cased, so matching ignores case and diacritics, and terms on
 * fields outside the query fields add no predicate.
 */
using System.Text.RegularExpressions;
using CongregationDirectoryManager.Core.Features.Documents.Application.Search;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Shared;
using Lucene.Net.Search;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Search;

/// <summary>
/// Marks the words of a text that the query's free-text terms match: exact and phrase terms,
/// prefixes, wildcards and fuzzy terms, compared without case or diacritics.
/// </summary>
internal sealed partial class QueryTermHighlighter : IDocumentTextHighlighter
{
    private readonly List<Func<string, bool>> _matchers = [];

    public QueryTermHighlighter(Query? query)
    {
        if (query is not null) Collect(query);
    }

    public IReadOnlyList<SnippetSegment> Highlight(string text)
    {
        ArgumentNullException.ThrowIfNull(text);
        List<SnippetSegment> segments = [];
        var position = 0;
        foreach (Match word in WordRegex().Matches(text))
        {
            var folded = Fold(word.Value);
            // A word matching any predicate becomes a hit, and the text between hits, spaces and
            // punctuation included, is kept as plain segments, so the segments joined give back
            // the whole text.
            if (!_matchers.Any(m => m(folded))) continue;
            if (word.Index > position) segments.Add(new SnippetSegment(text[position..word.Index], false));
            segments.Add(new SnippetSegment(word.Value, true));
            position = word.Index + word.Length;
        }
        if (position < text.Length) segments.Add(new SnippetSegment(text[position..], false));
        return segments;
    }

    private void Collect(Query query)
    {
        switch (query)
        {
            case BooleanQuery boolean:
                // MUST_NOT clauses add no predicate; all other clauses are walked recursively, so
                // terms in nested groups are collected too.
                foreach (var clause in boolean.Clauses.Where(c => c.Occur != Occur.MUST_NOT)) Collect(clause.Query);
                break;
            case TermQuery term when IsText(term.Term.Field):
                AddExact(Fold(term.Term.Text));
                break;
            case PhraseQuery phrase:
                foreach (var term in phrase.GetTerms().Where(t => IsText(t.Field))) AddExact(Fold(term.Text));
                break;
            case PrefixQuery prefix when IsText(prefix.Prefix.Field):
                var start = Fold(prefix.Prefix.Text);
                _matchers.Add(w => w.StartsWith(start, StringComparison.Ordinal));
                break;
            case FuzzyQuery fuzzy when IsText(fuzzy.Term.Field):
                var target = Fold(fuzzy.Term.Text);
                _matchers.Add(w => Distance(w, target) <= fuzzy.MaxEdits);
                break;
            case WildcardQuery wildcard when IsText(wildcard.Term.Field):
                // The folded term is escaped and then Lucene's wildcards restored: an escaped *
                // becomes .* and ? becomes ., so "swiad*" matches "swiadectwo".
                var pattern = new Regex("^" + Regex.Escape(Fold(wildcard.Term.Text)).Replace("\\*", ".*").Replace("\\?", ".") + "$");
                _matchers.Add(pattern.IsMatch);
                break;
        }
    }

    private void AddExact(string term) => _matchers.Add(w => w == term);

    private static bool IsText(string field) => SearchFields.QueryFields.Contains(field);

    private static string Fold(string value) => DiacriticFolding.Fold(value).ToLowerInvariant();

    /// <summary>
    /// Levenshtein distance kept in two rolling rows; "kot" and "kat" are 1 apart, so "kat" is
    /// marked for a fuzzy "kot" with MaxEdits 1.
    /// </summary>
    private static int Distance(string a, string b)
    {
        var previous = Enumerable.Range(0, b.Length + 1).ToArray();
        for (var i = 1; i <= a.Length; i++)
        {
            var current = new int[b.Length + 1];
            current[0] = i;
            for (var j = 1; j <= b.Length; j++)
            {
                current[j] = Math.Min(Math.Min(current[j - 1], previous[j]) + 1, previous[j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
            }
            previous = current;
        }
        return previous[b.Length];
    }

    /// <summary>
    /// \w+ counts letters, digits and underscores, accented letters included, as word characters,
    /// so "Świadectwo" is matched as one word.
    /// </summary>
    [GeneratedRegex(@"\w+")]
    private static partial Regex WordRegex();
}
