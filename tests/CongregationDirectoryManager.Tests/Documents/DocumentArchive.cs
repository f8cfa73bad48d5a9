/*
 * Tests use this class to store documents, process them and search them end to end. The
 * constructor builds the services in dependency order: database, file store, document and tag
 * services, the search index (initialised before use), the search service and the processor, which
 * receives the index. AddAndProcessAsync stores a document, runs the processor on it and reads it
 * back. Find queries the search service. The Write helpers create input files under Root. Dispose
 * releases the index and rasterizer and then deletes Root.
 */
using System.IO.Compression;
using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Extraction;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Imaging;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Ocr;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Pdf;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Search;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Storage;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Shared.Persistence;
using JwPdfManagement.Pdf;
using Microsoft.EntityFrameworkCore;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace CongregationDirectoryManager.Tests.Documents;

/// <summary>
/// The document services joined as the program joins them, over a temporary SQLite database, file
/// store and Lucene index; plus the files the tests add.
/// </summary>
internal sealed class DocumentArchive : IDisposable
{
    public DocumentArchive()
    {
        // Root is already set by its property initializer at this point, and it must exist before
        // SQLite can create cdm.db inside it.
        Directory.CreateDirectory(Root);
        // Pooling is off so that closing a connection also releases the database file; otherwise
        // the recursive delete in Dispose could find cdm.db still in use.
        var db = new CdmDbContextFactory($"Data Source={Path.Combine(Root, "cdm.db")};Pooling=False");
        // Migrations run before any service opens a context, so every table the services query
        // exists.
        db.EnsureMigrated();
        Db = db;
        Files = new LocalDocumentFileStore(Path.Combine(Root, "documents"));
        Documents = new EfDocumentService(Db, Files);
        Tags = new EfTagService(Db);
        Index = new LuceneDocumentSearchIndex(Documents, Path.Combine(Root, "search-index"));
        // A constructor cannot await, so the index initialisation is blocked on here; it must
        // finish before the search service or processor uses the index.
        Index.InitializeAsync(CancellationToken.None).GetAwaiter().GetResult();
        Search = new LuceneDocumentSearchService(Index);
        Rasterizer = new PdfiumRasterizer();
        // The OCR engine reads from an in-memory settings store that is never written, so it sees
        // only each setting's default value.
        Processor = new DocumentProcessor(Documents, Files, new PdfPigTextExtractor(), Rasterizer,
            new TesseractOcrEngine(new MemorySettings()), new DocumentTextExtractorRegistry(), new SkiaThumbnailer(), Index);
    }

    /// <summary>
    /// Each instance gets a new GUID folder under the system temp path, so parallel tests never
    /// share a database, file store or index.
    /// </summary>
    public string Root { get; } = Path.Combine(Path.GetTempPath(), "cdm-docs-" + Guid.NewGuid().ToString("N"));
    public IDbContextFactory<CdmDbContext> Db { get; }
    public LocalDocumentFileStore Files { get; }
    public EfDocumentService Documents { get; }
    public EfTagService Tags { get; }
    public LuceneDocumentSearchIndex Index { get; }
    public LuceneDocumentSearchService Search { get; }
    public PdfiumRasterizer Rasterizer { get; }
    public DocumentProcessor Processor { get; }

    public async Task<Document> AddAndProcessAsync(string path, string title, DateOnly? date = null, bool forceOcr = false,
        IReadOnlyList<string>? tags = null, IReadOnlyList<LinkTarget>? people = null)
    {
        // KeepOriginal is true, and null tags or people become empty lists before the request is
        // built.
        var added = await Documents.AddAsync(new NewDocument(path, title, KeepOriginal: true, forceOcr, tags ?? [], people ?? [], date, null), CancellationToken.None);
        // The Progress instance has no handler, so processing events are discarded.
        await Processor.ProcessAsync(added.Id, new Progress<ProcessingEvent>(), CancellationToken.None);
        // The document is read again after processing because processing can change the stored
        // record; the null-forgiving operator assumes the record still exists.
        return Documents.Get(added.Id)!;
    }

    /// <summary>
    /// Only the free text is given; every other filter of the request is null.
    /// </summary>
    public DocumentSearchResultSet Find(string text) => Search.Search(new DocumentSearchRequest(text, null, null, null, null, null));

    /// <summary>A one-page PDF with a text layer holding the given lines.</summary>
    public string WritePdf(string name, params string[] lines)
    {
        // The Arial font used below must be resolvable before XFont is constructed.
        FontSetup.EnsureInstalled();
        var path = Path.Combine(Root, name);
        using var pdf = new PdfDocument();
        var page = pdf.AddPage();
        using (var gfx = XGraphics.FromPdfPage(page))
        {
            var font = new XFont("Arial", 28);
            // Lines are drawn 50 points apart from y = 120, so a third line starts at 120 + 2 × 50
            // = 220.
            for (var i = 0; i < lines.Length; i++) gfx.DrawString(lines[i], font, XBrushes.Black, 60, 120 + i * 50);
        }
        pdf.Save(path);
        return path;
    }

    /// <summary>A PNG scan of a text page, rendered from a PDF by the program's own rasterizer.</summary>
    public string WriteScan(string name, params string[] lines)
    {
        // The intermediate PDF stays in Root as name + ".pdf" and is deleted with the folder.
        var pdf = WritePdf(name + ".pdf", lines);
        var path = Path.Combine(Root, name);
        // Page 0 of that PDF is rendered in grayscale with 200 as the resolution argument, and the
        // PNG bytes are written under the requested name.
        File.WriteAllBytes(path, Rasterizer.RenderPagePng(pdf, 0, 200, grayscale: true, CancellationToken.None));
        return path;
    }

    /// <summary>An OpenDocument spreadsheet with one sheet of the given cells.</summary>
    public string WriteOds(string name, string sheet, params string[] cells)
    {
        var path = Path.Combine(Root, name);
        // The archive contains only content.xml: one table, named after sheet, with all the cells
        // in a single row. Cell text and the sheet name are inserted as raw markup, so inputs must
        // not contain XML special characters.
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        // The writer is declared after the zip, so it is disposed first; that flushes the entry
        // before the archive is closed.
        using var writer = new StreamWriter(zip.CreateEntry("content.xml").Open());
        writer.Write("<office:document-content xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" " +
            "xmlns:table=\"urn:oasis:names:tc:opendocument:xmlns:table:1.0\" xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\">" +
            $"<office:body><office:spreadsheet><table:table table:name=\"{sheet}\"><table:table-row>" +
            string.Concat(cells.Select(c => $"<table:table-cell><text:p>{c}</text:p></table:table-cell>")) +
            "</table:table-row></table:table></office:spreadsheet></office:body></office:document-content>");
        return path;
    }

    public void Dispose()
    {
        // The index and the rasterizer are disposed first so that neither still holds a file under
        // Root when the folder is deleted.
        Index.Dispose();
        Rasterizer.Dispose();
        Directory.Delete(Root, recursive: true);
    }

    /// <summary>
    /// Get returns a stored value cast to T, or the definition's default when the key is absent.
    /// Set stores the value under the definition's key.
    /// </summary>
    private sealed class MemorySettings : ISettingsStore
    {
        private readonly Dictionary<string, object?> _values = [];

        public T Get<T>(SettingDefinition<T> definition) => _values.TryGetValue(definition.Key, out var v) ? (T)v! : definition.DefaultValue;

        public void Set<T>(SettingDefinition<T> definition, T value) => _values[definition.Key] = value;
    }
}
