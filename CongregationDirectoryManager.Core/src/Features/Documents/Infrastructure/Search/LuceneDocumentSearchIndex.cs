/*
 * Keeps a Lucene full-text index on disk in step with the documents that IDocumentService reports
 * as indexable, and hands out searchers over it. Each document becomes one index entry per page,
 * or a single metadata entry when it has no pages, and every entry carries the document's full
 * metadata. All changes (initialize, rebuild, index one, remove one) run one at a time through a
 * single-slot semaphore on the thread pool. Readers get searchers from a SearcherManager that only
 * sees committed changes. InitializeAsync must run first: until it opens a writer, rebuild, index
 * and remove calls change nothing.
 */
using System.Globalization;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Shared;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Miscellaneous;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Search.Similarities;
using Lucene.Net.Store;
using Lucene.Net.Util;
using Directory = System.IO.Directory;
using Document = Lucene.Net.Documents.Document;

namespace CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Search;

public sealed class LuceneDocumentSearchIndex : IDocumentIndexer, IDocumentSearchIndex, IDisposable
{
    private const LuceneVersion Version = LuceneVersion.LUCENE_48;
    /// <summary>
    /// Stamped into the index folder after each full commit; opening compares it with the stamp on
    /// disk and rebuilds on a mismatch, so raising it forces a rebuild at the next start.
    /// </summary>
    internal const int SearchIndexVersion = 2;
    private const string VersionStampFileName = "index-version.txt";
    private const int RebuildBatchSize = 50;

    private readonly IDocumentService _documents;
    private readonly string _indexDirectory;
    private readonly PerFieldAnalyzerWrapper _analyzer;
    /// <summary>
    /// Allows a single write operation at a time; the fields below are changed only inside gated
    /// work, so they need no further locking.
    /// </summary>
    private readonly SemaphoreSlim _writeGate = new(1, 1);

    private FSDirectory? _directory;
    private IndexWriter? _writer;
    private SearcherManager? _searcherManager;
    /// <summary>
    /// Volatile because Status reads these flags on other threads while gated work changes them.
    /// </summary>
    private volatile bool _isOpen;
    private volatile bool _isReadOnly;
    private volatile string? _problem;
    private bool _disposed;

    public LuceneDocumentSearchIndex(IDocumentService documents, string indexDirectory)
    {
        ArgumentNullException.ThrowIfNull(documents);
        ArgumentException.ThrowIfNullOrWhiteSpace(indexDirectory);
        _documents = documents;
        _indexDirectory = indexDirectory;
        _analyzer = CdmAnalyzers.Create();
    }

    internal Analyzer Analyzer => _analyzer;

    /// <summary>
    /// Built fresh on each read: it walks every docId term and sums the folder's file sizes, so its
    /// cost grows with the index.
    /// </summary>
    public SearchIndexStatus Status =>
        new(_isOpen, _isReadOnly, CountIndexedDocuments(), ComputeSizeBytes(), _problem);

    /// <summary>
    /// Returns null when nothing is open. A non-null searcher must go back through ReleaseSearcher.
    /// MaybeRefresh first picks up commits made since the last refresh.
    /// </summary>
    internal IndexSearcher? AcquireSearcher()
    {
        SearcherManager? manager = _searcherManager;
        if (manager is null)
        {
            return null;
        }

        manager.MaybeRefresh();
        return manager.Acquire();
    }

    internal void ReleaseSearcher(IndexSearcher searcher) => _searcherManager?.Release(searcher);

    public Task InitializeAsync(CancellationToken cancellationToken) =>
        WithWriteGateAsync(() => OpenCore(cancellationToken), cancellationToken);

    public Task RebuildAsync(IProgress<int> percent, CancellationToken cancellationToken) =>
        WithWriteGateAsync(() => RebuildCore(percent, cancellationToken), cancellationToken);

    public Task IndexAsync(int documentId, CancellationToken cancellationToken) =>
        WithWriteGateAsync(() => IndexCore(documentId), cancellationToken);

    public Task RemoveAsync(int documentId, CancellationToken cancellationToken) =>
        WithWriteGateAsync(() => RemoveCore(documentId), cancellationToken);

    /// <summary>Runs one index change at a time, off the caller's thread.</summary>
    private async Task WithWriteGateAsync(Action work, CancellationToken cancellationToken)
    {
        // If the wait is cancelled, it throws before the try, so Release is correctly skipped
        // because the gate was never taken.
        await _writeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            await Task.Run(work, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _writeGate.Release();
        }
    }

    private void OpenCore(CancellationToken cancellationToken)
    {
        // Closing first lets a repeated initialize drop any writer it already holds and its file
        // lock before reopening.
        CloseResources();
        Directory.CreateDirectory(_indexDirectory);
        _problem = null;

        try
        {
            // Creating the IndexWriter throws LockObtainFailedException when another writer
            // already holds the folder's lock.
            OpenWritable();
        }
        catch (LockObtainFailedException)
        {
            // A second instance holds the write lock: serve the existing index read-only, never write.
            OpenReadOnly();
            return;
        }
        catch (Exception ex) when (ex is CorruptIndexException or IndexNotFoundException or FileNotFoundException)
        {
            // The index is disposable state: wipe it and rebuild from the database rather than fail.
            RecreateAfterCorruption();
            // The writer is now fresh and empty; the rebuild fills it and writes the stamp.
            RebuildCore(null, cancellationToken);
            return;
        }

        // A missing or unparsable stamp reads as 0, which never equals SearchIndexVersion, so such
        // an index is rebuilt.
        if (ReadVersionStamp() != SearchIndexVersion)
        {
            // Analyzer or schema changed between builds: the stored terms are stale.
            RebuildCore(null, cancellationToken);
        }
    }

    private void OpenWritable()
    {
        FSDirectory directory = FSDirectory.Open(_indexDirectory);
        try
        {
            var config = new IndexWriterConfig(Version, _analyzer)
            {
                OpenMode = OpenMode.CREATE_OR_APPEND,
                Similarity = new BM25Similarity(),
            };
            // Fields are assigned only after the writer exists; if construction throws, the catch
            // disposes the directory and the fields keep their old values.
            var writer = new IndexWriter(directory, config);
            _directory = directory;
            _writer = writer;
            // Searchers open from the directory so they only see committed changes after
            // MaybeRefresh; the commit makes sure a fresh index has a first commit to open.
            writer.Commit();
            _searcherManager = new SearcherManager(directory, null);
            _isOpen = true;
            _isReadOnly = false;
        }
        catch
        {
            directory.Dispose();
            throw;
        }
    }

    /// <summary>
    /// With no writer, IndexCore and RemoveCore only drop their changes. If no index exists yet, it
    /// stays closed, _searcherManager stays null, and AcquireSearcher returns null, while the
    /// problem message remains set.
    /// </summary>
    private void OpenReadOnly()
    {
        _isReadOnly = true;
        _problem = "The search index is held by another instance of the app; opened read-only (indexing is paused).";
        FSDirectory directory = FSDirectory.Open(_indexDirectory);
        try
        {
            _searcherManager = new SearcherManager(directory, null);
            _directory = directory;
            _isOpen = true;
        }
        catch (IndexNotFoundException)
        {
            directory.Dispose();
            _isOpen = false;
        }
    }

    /// <summary>
    /// Deletes the whole folder, then recreates it and opens a writer; OpenWritable's
    /// CREATE_OR_APPEND mode creates an empty index there.
    /// </summary>
    private void RecreateAfterCorruption()
    {
        CloseResources();
        try
        {
            if (Directory.Exists(_indexDirectory))
            {
                Directory.Delete(_indexDirectory, recursive: true);
            }
        }
        catch (IOException)
        {
            // Best effort: a leftover file must not stop the index from reopening.
        }

        Directory.CreateDirectory(_indexDirectory);
        OpenWritable();
    }

    /// <summary>
    /// Does nothing without a writer (read-only or closed). DeleteAll and the adds stay uncommitted
    /// until the end, so searchers keep seeing the previous index during a rebuild.
    /// </summary>
    private void RebuildCore(IProgress<int>? percent, CancellationToken cancellationToken)
    {
        IndexWriter? writer = _writer;
        if (writer is null)
        {
            return;
        }

        try
        {
            writer.DeleteAll();
            IReadOnlyList<int> ids = _documents.ListAllIndexableIds();
            if (ids.Count == 0)
            {
                Commit(writer);
                percent?.Report(100);
                return;
            }

            var done = 0;
            // Works in batches of RebuildBatchSize; for example, 120 ids give batches of 50, 50
            // and 20, reporting 41, 83 and then 100.
            for (var start = 0; start < ids.Count; start += RebuildBatchSize)
            {
                cancellationToken.ThrowIfCancellationRequested();
                List<int> batch = Slice(ids, start, RebuildBatchSize);
                foreach (IndexableDocument document in _documents.LoadForIndexing(batch))
                {
                    AddUnits(writer, document);
                }

                done += batch.Count;
                // The long cast keeps done * 100 from overflowing int when there are very many
                // ids.
                percent?.Report((int)((long)done * 100 / ids.Count));
            }

            Commit(writer);
            percent?.Report(100);
        }
        catch
        {
            // Any failure, cancellation included, discards the deletes and adds so the index stays
            // at its last commit, then the exception is rethrown.
            DiscardUncommitted(writer);
            throw;
        }
    }

    private void DiscardUncommitted(IndexWriter writer)
    {
        try
        {
            // Rollback closes the writer and frees the lock; the resources are then disposed and a
            // new writer is opened on the last commit.
            writer.Rollback();
        }
        catch (IOException)
        {
            // The writer is closed either way; reopening below starts from the last commit.
        }

        CloseResources();
        OpenWritable();
    }

    private void IndexCore(int documentId)
    {
        IndexWriter? writer = _writer;
        if (writer is null)
        {
            // The change is dropped. A message is recorded only if no other problem is already
            // set.
            if (_isReadOnly && _problem is null)
            {
                _problem = "The search index is read-only; the change was not indexed.";
            }

            return;
        }

        // Deleting every unit of the document before re-adding removes pages that no longer exist.
        // If loading returns nothing, the call acts as a removal.
        writer.DeleteDocuments(new Term("docId", DocumentTerm(documentId)));
        foreach (IndexableDocument document in _documents.LoadForIndexing([documentId]))
        {
            AddUnits(writer, document);
        }

        // Per-change commits do not rewrite the version stamp; only full rebuilds do.
        writer.Commit();
        _searcherManager?.MaybeRefresh();
    }

    private void RemoveCore(int documentId)
    {
        IndexWriter? writer = _writer;
        if (writer is null)
        {
            if (_isReadOnly && _problem is null)
            {
                _problem = "The search index is read-only; the removal was not indexed.";
            }

            return;
        }

        writer.DeleteDocuments(new Term("docId", DocumentTerm(documentId)));
        writer.Commit();
        _searcherManager?.MaybeRefresh();
    }

    private static void AddUnits(IndexWriter writer, IndexableDocument document)
    {
        // A page-less document still gets unit 0 with empty content, so its title, notes and tags
        // stay searchable.
        if (document.Pages.Count == 0)
        {
            writer.AddDocument(BuildUnit(document, unit: 0, label: string.Empty, content: string.Empty));
            return;
        }

        foreach (DocumentPage page in document.Pages)
        {
            writer.AddDocument(BuildUnit(document, page.PageNumber, page.Label ?? string.Empty, page.Text ?? string.Empty));
        }
    }

    // unit: 0 = document-level metadata (title, notes, tags); 1..n = a document page.
    private static Document BuildUnit(IndexableDocument document, int unit, string label, string content)
    {
        // Every unit repeats the full metadata, so a three-page document can match a title query
        // in three units. docId is an unanalyzed StringField, so its exact text serves for deletes
        // and for counting.
        var doc = new Document
        {
            new StringField("docId", DocumentTerm(document.Id), Field.Store.NO),
            new Int32Field("unit", unit, Field.Store.NO),
            new StringField("unitLabel", label, Field.Store.NO),
            new TextField("title", document.Title ?? string.Empty, Field.Store.NO),
            new TextField("title_folded", document.Title ?? string.Empty, Field.Store.YES),
            new TextField("notes", document.Notes ?? string.Empty, Field.Store.YES),
            new TextField("notes_folded", document.Notes ?? string.Empty, Field.Store.YES),
            new TextField("tags_text", string.Join(' ', document.Tags), Field.Store.YES),
            new TextField("content", content, Field.Store.NO),
            new TextField("content_folded", content, Field.Store.YES),
            new StringField("kind", document.Kind.ToString(), Field.Store.YES),
        };

        foreach (string tag in document.Tags)
        {
            // Tags are folded before being stored as exact terms; the unfolded tags are also
            // indexed together, space-joined, in tags_text.
            doc.Add(new StringField("tag", DiacriticFolding.Fold(tag), Field.Store.YES));
        }

        foreach (LinkTarget person in document.People)
        {
            doc.Add(new StringField("person", person.PersonKey, Field.Store.YES));
            // The person key is always added; display text only when it is non-empty.
            if (person.DisplayName is { Length: > 0 } display)
            {
                doc.Add(new TextField("person_text", display, Field.Store.YES));
                doc.Add(new TextField("person_text_folded", display, Field.Store.YES));
            }
        }

        if (document.DocumentDate is { } date)
        {
            // The yyyyMMdd form makes string order match date order, so the terms can be compared
            // as ranges.
            doc.Add(new StringField("date", date.ToString("yyyyMMdd", CultureInfo.InvariantCulture), Field.Store.NO));
        }

        return doc;
    }

    private void Commit(IndexWriter writer)
    {
        // The stamp is written only after the commit succeeds.
        writer.Commit();
        WriteVersionStamp();
        _searcherManager?.MaybeRefresh();
    }

    private int CountIndexedDocuments()
    {
        SearcherManager? manager = _searcherManager;
        if (manager is null)
        {
            return 0;
        }

        IndexSearcher? searcher = null;
        try
        {
            searcher = manager.Acquire();
            // Counts distinct docId terms, meaning documents rather than units.
            Terms? terms = MultiFields.GetTerms(searcher.IndexReader, "docId");
            if (terms is null)
            {
                return 0;
            }

            var count = 0;
            TermsEnum enumerator = terms.GetEnumerator();
            while (enumerator.MoveNext())
            {
                count++;
            }

            return count;
        }
        catch (IOException)
        {
            return 0;
        }
        finally
        {
            if (searcher is not null)
            {
                manager.Release(searcher);
            }
        }
    }

    private long ComputeSizeBytes()
    {
        try
        {
            if (!Directory.Exists(_indexDirectory))
            {
                return 0;
            }

            long total = 0;
            // Only files directly in the folder are summed, not subfolders.
            foreach (string file in Directory.EnumerateFiles(_indexDirectory))
            {
                total += new FileInfo(file).Length;
            }

            return total;
        }
        catch (IOException)
        {
            return 0;
        }
    }

    private int ReadVersionStamp()
    {
        string path = Path.Combine(_indexDirectory, VersionStampFileName);
        if (!File.Exists(path))
        {
            return 0;
        }

        return int.TryParse(File.ReadAllText(path).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
            ? value
            : 0;
    }

    private void WriteVersionStamp() =>
        File.WriteAllText(Path.Combine(_indexDirectory, VersionStampFileName), SearchIndexVersion.ToString(CultureInfo.InvariantCulture));

    private void CloseResources()
    {
        // Cleared first so Status reports closed while teardown runs. The writer is disposed
        // before the directory it writes to, and disposing it releases the write lock.
        _isOpen = false;
        TryDispose(_searcherManager);
        _searcherManager = null;
        TryDispose(_writer);
        _writer = null;
        TryDispose(_directory);
        _directory = null;
    }

    private static void TryDispose(IDisposable? resource)
    {
        try
        {
            resource?.Dispose();
        }
        catch (Exception ex) when (ex is IOException or ObjectDisposedException)
        {
            // Disposal must never bring the app down; the index is rebuildable.
        }
    }

    /// <summary>
    /// Invariant culture keeps the term text the same whatever the current culture.
    /// </summary>
    private static string DocumentTerm(int documentId) => documentId.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// The last batch may be shorter; for example, start 100, size 50 and 120 ids copy indexes 100
    /// to 119.
    /// </summary>
    private static List<int> Slice(IReadOnlyList<int> source, int start, int size)
    {
        int end = Math.Min(start + size, source.Count);
        var list = new List<int>(end - start);
        for (var index = start; index < end; index++)
        {
            list.Add(source[index]);
        }

        return list;
    }

    public void Dispose()
    {
        // A second call returns at once, so nothing is disposed twice.
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        CloseResources();
        _analyzer.Dispose();
        _writeGate.Dispose();
    }
}
