using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>
/// The collaborators a document's editor needs — detail loading, tags, search
/// indexing, rendering and file storage — so detail flows don't carry a dozen
/// scattered parameters.
/// </summary>
public sealed record DocumentDetailServices(
    IDocumentService Documents,
    ITagService Tags,
    IDocumentIndexer Indexer,
    IDocumentPageRenderer PageRenderer,
    IDocumentFileStore FileStore,
    IDialogService Dialogs,
    IStatusReporter Status,
    ISettingsStore Settings);

/// <summary>Carries the active search query and hit context into an opened document's page.</summary>
public sealed record DocumentSearchContext(IDocumentTextHighlighter Highlighter, int BestUnit);
