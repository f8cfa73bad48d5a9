/*
 * Builds one Lucene BooleanQuery from a search request, with the parsed text (or match-all) and
 * every filter as required clauses, and runs it on a searcher borrowed from the index and released
 * in a finally block. Unit-level hits are then grouped into one result per document, which keeps
 * its highest-scoring unit, the count of its matching units and a snippet of that unit's folded
 * text cut around the first highlighted word. CreateHighlighter parses the same text again to
 * learn which words to mark.
 */
using System.Globalization;
using CongregationDirectoryManager.Core.Features.Documents.Application.Search;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Shared;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Util;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Search;

/// <summary>
/// Full-text search over the <see cref="LuceneDocumentSearchIndex"/>: the user's text (Lucene syntax
/// with the Polish aliases) plus the tag, person, kind and date filters. Page units are grouped into
/// one hit per document, carrying its best unit and a highlighted snippet of it.
/// </summary>
public sealed class LuceneDocumentSearchService : IDocumentSearchService
{
    private const int UnitsPerDocument = 20;
    private const int SnippetLength = 240;

    private readonly LuceneDocumentSearchIndex _index;

    public LuceneDocumentSearchService(LuceneDocumentSearchIndex index)
    {
        ArgumentNullException.ThrowIfNull(index);
        _index = index;
    }

    public DocumentSearchResultSet Search(DocumentSearchRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        var parsed = string.IsNullOrWhiteSpace(request.Text) ? null : SearchQueryBuilder.Parse(request.Text, _index.Analyzer);
        // Starting from a required match-all means an empty text still returns documents, narrowed
        // only by the filters.
        var query = new BooleanQuery { { parsed?.Query ?? new MatchAllDocsQuery(), Occur.MUST } };
        foreach (var tag in request.TagNames ?? [])
        {
            // Each tag name is folded before it becomes a term, so differently accented spellings
            // of one tag give the same filter term.
            query.Add(new TermQuery(new Term(SearchFields.Tag, DiacriticFolding.Fold(tag))), Occur.MUST);
        }
        // Person and facility keys share one field, each non-null key as its own MUST, so giving
        // both requires a document carrying both.
        foreach (var key in new[] { request.PersonKey, request.FacilityKey }.OfType<string>())
        {
            query.Add(new TermQuery(new Term(SearchFields.Person, key)), Occur.MUST);
        }
        if (request.Kinds is { Count: > 0 } kinds)
        {
            var anyKind = new BooleanQuery();
            // The kinds are SHOULD clauses inside one required group, so a document of any listed
            // kind matches.
            foreach (var kind in kinds) anyKind.Add(new TermQuery(new Term(SearchFields.Kind, kind.ToString())), Occur.SHOULD);
            query.Add(anyKind, Occur.MUST);
        }
        if (request.DateFrom is not null || request.DateTo is not null)
        {
            // Dates compare as yyyyMMdd strings, which sort in date order; a null side becomes an
            // open bound, so only DateFrom means that day or later.
            query.Add(TermRangeQuery.NewStringRange(SearchFields.Date, DateTerm(request.DateFrom), DateTerm(request.DateTo), true, true), Occur.MUST);
        }

        var parsedText = parsed?.ParsedQuery ?? "";
        var searcher = _index.AcquireSearcher();
        if (searcher is null)
        {
            // Without a searcher the result is empty but still reports the parsed text and whether
            // the syntax fallback was used.
            return new DocumentSearchResultSet([], null, parsed?.UsedSyntaxFallback ?? false, parsedText);
        }

        try
        {
            var limit = Math.Max(1, request.Limit);
            // Units rather than documents are ranked, so up to 20 units per wanted document are
            // fetched: Limit 10 asks for 200 units, and documents whose units all rank below those
            // are not seen.
            var top = searcher.Search(query, limit * UnitsPerDocument);
            var highlighter = request.Text is { } text ? CreateHighlighter(text) : null;
            var hits = new Dictionary<int, (ScoreDoc Best, int Count)>();
            foreach (var scoreDoc in top.ScoreDocs)
            {
                var id = int.Parse(Read(searcher, scoreDoc.Doc, SearchFields.DocId), CultureInfo.InvariantCulture);
                // ScoreDocs come in descending score order, so the first unit seen for a document
                // stays its best and later ones only raise the count.
                hits[id] = hits.TryGetValue(id, out var seen) ? (seen.Best, seen.Count + 1) : (scoreDoc, 1);
            }

            var results = hits.OrderByDescending(h => h.Value.Best.Score).Take(limit).Select(h =>
            {
                var doc = h.Value.Best.Doc;
                var unit = ReadUnit(searcher, doc);
                var label = Read(searcher, doc, SearchFields.UnitLabel);
                var stored = searcher.Doc(doc);
                // Unit 0 takes its text from the notes field and higher units from the content
                // field; if that text is blank, the folded title, or an empty string, is used
                // instead.
                var unitText = unit > 0 ? stored.Get(SearchFields.ContentFolded) : stored.Get(SearchFields.NotesFolded);
                var snippetSource = string.IsNullOrWhiteSpace(unitText) ? stored.Get(SearchFields.TitleFolded) ?? "" : unitText;
                var snippet = Snippet(highlighter?.Highlight(snippetSource) ?? [new SnippetSegment(snippetSource, false)]);
                return new DocumentSearchHit(h.Key, h.Value.Best.Score, unit, label.Length > 0 ? label : null!, snippet, h.Value.Count);
            }).ToList();
            return new DocumentSearchResultSet(results, null, parsed?.UsedSyntaxFallback ?? false, parsedText);
        }
        finally
        {
            _index.ReleaseSearcher(searcher);
        }
    }

    public IDocumentTextHighlighter CreateHighlighter(string queryText)
    {
        ArgumentNullException.ThrowIfNull(queryText);
        return string.IsNullOrWhiteSpace(queryText)
            ? new QueryTermHighlighter(null)
            : new QueryTermHighlighter(SearchQueryBuilder.Parse(queryText, _index.Analyzer).Query);
    }

    private static string? DateTerm(DateOnly? date) => date?.ToString("yyyyMMdd", CultureInfo.InvariantCulture);

    /// <summary>Reads an indexed, unstored keyword field of one hit through the per-segment field cache.</summary>
    private static string Read(IndexSearcher searcher, int doc, string field)
    {
        // Searcher doc ids span all segments; SubIndex finds the segment holding this id, and
        // subtracting that segment's DocBase gives the position the field cache expects.
        var leaf = searcher.IndexReader.Leaves[ReaderUtil.SubIndex(doc, searcher.IndexReader.Leaves)];
        var bytes = new BytesRef();
        FieldCache.DEFAULT.GetTerms(leaf.AtomicReader, field, false).Get(doc - leaf.DocBase, bytes);
        return bytes.Utf8ToString();
    }

    private static int ReadUnit(IndexSearcher searcher, int doc)
    {
        var leaf = searcher.IndexReader.Leaves[ReaderUtil.SubIndex(doc, searcher.IndexReader.Leaves)];
        return FieldCache.DEFAULT.GetInt32s(leaf.AtomicReader, SearchFields.Unit, FieldCache.NUMERIC_UTILS_INT32_PARSER, false)
            .Get(doc - leaf.DocBase);
    }

    /// <summary>A window of about <see cref="SnippetLength"/> characters, starting shortly before the first hit.</summary>
    private static IReadOnlyList<SnippetSegment> Snippet(IReadOnlyList<SnippetSegment> segments)
    {
        var total = segments.Sum(s => s.Text.Length);
        if (total <= SnippetLength) return segments;
        var firstHit = 0;
        foreach (var s in segments)
        {
            if (s.IsHit) break;
            firstHit += s.Text.Length;
        }
        // The window starts a third of its length before the first hit: a hit at character 500
        // gives start 420 and end 660. With no hit, firstHit equals total and the window starts at
        // 0.
        var start = firstHit >= total ? 0 : Math.Max(0, firstHit - SnippetLength / 3);
        var end = Math.Min(total, start + SnippetLength);
        List<SnippetSegment> window = [];
        var position = 0;
        foreach (var s in segments)
        {
            var from = Math.Max(start, position);
            var to = Math.Min(end, position + s.Text.Length);
            // Each segment is clipped to the overlap of its own span and the window, keeping its
            // hit flag even when cut at an edge.
            if (to > from) window.Add(s with { Text = s.Text.Substring(from - position, to - from) });
            position += s.Text.Length;
        }
        if (start > 0) window.Insert(0, new SnippetSegment("…", false));
        if (end < total) window.Add(new SnippetSegment("…", false));
        return window;
    }
}
