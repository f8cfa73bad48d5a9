using CongregationDirectoryManager.Core.Features.Documents.Application.Search;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.Miscellaneous;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Util;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Search;

/// <summary>
/// The analyzers of the document index: plain fields are tokenized and lower-cased, the
/// <c>*_folded</c> fields also lose their diacritics (so "swiadectwo" finds "świadectwo"), and the
/// exact-term fields (id, tag, person, kind, date) are kept whole.
/// </summary>
public static class CdmAnalyzers
{
    private const LuceneVersion Version = LuceneVersion.LUCENE_48;

    public static PerFieldAnalyzerWrapper Create()
    {
        var folded = Build(fold: true);
        var keyword = new KeywordAnalyzer();
        var perField = new Dictionary<string, Analyzer>
        {
            [SearchFields.TitleFolded] = folded,
            [SearchFields.NotesFolded] = folded,
            [SearchFields.ContentFolded] = folded,
            [SearchFields.PersonTextFolded] = folded,
            [SearchFields.TagsText] = folded,
            [SearchFields.DocId] = keyword,
            [SearchFields.UnitLabel] = keyword,
            [SearchFields.Tag] = keyword,
            [SearchFields.Person] = keyword,
            [SearchFields.Kind] = keyword,
            [SearchFields.Date] = keyword,
        };
        return new PerFieldAnalyzerWrapper(Build(fold: false), perField);
    }

    private static Analyzer Build(bool fold) => Analyzer.NewAnonymous((_, reader) =>
    {
        var tokenizer = new StandardTokenizer(Version, reader);
        TokenStream stream = new LowerCaseFilter(Version, tokenizer);
        if (fold)
        {
            stream = new ASCIIFoldingFilter(stream);
        }
        return new TokenStreamComponents(tokenizer, stream);
    });
}
