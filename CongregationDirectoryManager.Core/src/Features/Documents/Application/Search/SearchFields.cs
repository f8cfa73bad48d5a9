namespace CongregationDirectoryManager.Core.Features.Documents.Application.Search;

/// <summary>
/// Names of the Lucene index fields.
/// One document = one index document; personal data of all positions of the
/// document are listed in the multi-valued <see cref="Person"/> field.
/// </summary>
public static class SearchFields
{
    /// <summary>Document ID — the key for refreshing or removing an entry.</summary>
    public const string DocId = "docId";

    /// <summary>Organizational unit — a facet.</summary>
    public const string Unit = "unit";

    /// <summary>Unit name for display in the list.</summary>
    public const string UnitLabel = "unitLabel";

    /// <summary>Document name.</summary>
    public const string Title = "title";

    /// <summary>Document name, folded.</summary>
    public const string TitleFolded = "title_folded";

    /// <summary>Free text of the document.</summary>
    public const string Notes = "notes";

    /// <summary>Free text of the document, folded.</summary>
    public const string NotesFolded = "notes_folded";

    /// <summary>Tag — a facet, one field value per tag.</summary>
    public const string Tag = "tag";

    /// <summary>Tags concatenated for full-text search.</summary>
    public const string TagsText = "tags_text";

    /// <summary>Personal data of all positions — a multi-valued facet.</summary>
    public const string Person = "person";

    /// <summary>Personal data of all positions for full-text search.</summary>
    public const string PersonText = "person_text";

    /// <summary>Personal data of all positions for full-text search, folded.</summary>
    public const string PersonTextFolded = "person_text_folded";

    /// <summary>Document date — a sort key.</summary>
    public const string Date = "date";

    /// <summary>Document type — a facet.</summary>
    public const string Kind = "kind";

    /// <summary>Document body.</summary>
    public const string Content = "content";

    /// <summary>Document body, folded.</summary>
    public const string ContentFolded = "content_folded";

    /// <summary>The default set of analyzed (free-text) fields searched by a query.</summary>
    public static readonly string[] QueryFields =
    [
        Content,
        ContentFolded,
        Title,
        TitleFolded,
        Notes,
        NotesFolded,
        TagsText,
        PersonText,
        PersonTextFolded,
    ];
}
