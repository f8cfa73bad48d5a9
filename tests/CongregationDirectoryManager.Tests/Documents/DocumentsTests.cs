using CongregationDirectoryManager.Core.Features.Documents.Application;
using CongregationDirectoryManager.Core.Features.Documents.Application.Search;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Scanning;
using CongregationDirectoryManager.Core.Features.Documents.Infrastructure.Search;
using CongregationDirectoryManager.Core.Features.Outsiders.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using UglyToad.PdfPig;
using Xunit;

namespace CongregationDirectoryManager.Tests.Documents;

public sealed class DocumentsTests
{
    [Fact]
    public async Task Pdf_scan_and_spreadsheet_are_processed_and_listed_newest_first()
    {
        // Documents are added in the order PDF, scan, spreadsheet, and the final assertion expects
        // the list in reverse order.
        using var archive = new DocumentArchive();
        // The PDF text is written without Polish letters, and its page must come from the PDF text
        // layer rather than OCR.
        var pdf = await archive.AddAndProcessAsync(archive.WritePdf("a.pdf", "Swiadectwo chrztu Jana Kowalskiego"), "Świadectwo");
        var scan = await archive.AddAndProcessAsync(archive.WriteScan("b.png", "ZEBRANIE ZBORU", "SPRAWOZDANIE"), "Skan");
        var sheet = await archive.AddAndProcessAsync(archive.WriteOds("c.ods", "Arkusz1", "Grupa", "Kowalski"), "Grupy");

        // All three formats must finish processing, each with a single page.
        Assert.All(new[] { pdf, scan, sheet }, d => Assert.Equal(ProcessingStatus.Done, d.Status));
        Assert.Equal(TextSource.PdfTextLayer, pdf.Pages.Single().Source);
        Assert.Contains("ZEBRANIE", scan.Pages.Single().Text);
        Assert.Equal(TextSource.Ocr, scan.Pages.Single().Source);
        // Spreadsheet cells come back joined by a tab, so one row of two cells reads as
        // "Grupa\tKowalski".
        Assert.Equal("Grupa\tKowalski", sheet.Pages.Single().Text);
        // Thumbnails are checked only for the PDF and the scan.
        Assert.True(archive.Files.ThumbnailExists(pdf.Id) && archive.Files.ThumbnailExists(scan.Id));
        Assert.Equal([sheet.Id, scan.Id, pdf.Id], archive.Documents.List(new DocumentListQuery()).Select(d => d.Id));
    }

    [Fact]
    public async Task Search_syntax_finds_and_highlights_hits()
    {
        using var archive = new DocumentArchive();
        // The dates place the first document inside the 2024 range query below and the second one
        // outside it.
        var baptism = await archive.AddAndProcessAsync(archive.WritePdf("a.pdf", "Świadectwo chrztu Jana Kowalskiego", "zbór Północ"), "Chrzest", new DateOnly(2024, 5, 12));
        var report = await archive.AddAndProcessAsync(archive.WritePdf("b.pdf", "Sprawozdanie z działalności kaznodziejskiej"), "Raport", new DateOnly(2023, 1, 2));

        // Each query must return exactly one hit, and that hit must be the expected document. The
        // cases cover diacritic folding, a phrase, a trailing wildcard, fuzzy matching of a
        // one-letter typo, the Polish title alias and a date range that mixes DD.MM.YYYY and ISO
        // dates.
        foreach (var (query, expected) in new[]
                 {
                     ("swiadectwo", baptism.Id), ("\"chrztu Jana\"", baptism.Id), ("sprawozd*", report.Id),
                     ("kowalskiegp~", baptism.Id), ("tytuł:raport", report.Id), ("data:[01.01.2024 DO 2024-12-31]", baptism.Id),
                 })
        {
            Assert.Equal(expected, Assert.Single(archive.Find(query).Hits).DocumentId);
        }
        // The query typed without diacritics finds text written with them. The snippet must mark
        // the original accented word as the hit, and BestUnit must be 1.
        var hit = Assert.Single(archive.Find("polnoc").Hits);
        Assert.Equal(1, hit.BestUnit);
        Assert.Equal("Północ", Assert.Single(hit.Snippet, s => s.IsHit).Text);
    }

    [Fact]
    public async Task Tags_and_links_filter_the_list_and_the_search()
    {
        using var archive = new DocumentArchive();
        int outsider;
        // The outsider row is saved directly through a DbContext so that the link below uses a
        // real database id.
        using (var db = archive.Db.CreateDbContext())
        {
            var entity = new OutsiderEntity { FullName = "Anna Nowak" };
            db.Outsiders.Add(entity);
            db.SaveChanges();
            outsider = entity.Id;
        }
        var person = new LinkTarget(LinkTargetKind.Outsider, outsider, "Anna Nowak");
        var linked = await archive.AddAndProcessAsync(archive.WritePdf("a.pdf", "Notatka z rozmowy z osobą zainteresowaną"), "Rozmowa", tags: ["Rozmowy"], people: [person]);
        // The second document has no tag and no link, so each filter below must leave it out.
        await archive.AddAndProcessAsync(archive.WritePdf("b.pdf", "Inna notatka bez powiązań z nikim wcale"), "Inna");

        // Tags.List reports every tag with its document count, here one tag used by one document.
        var tag = Assert.Single(archive.Tags.List());
        Assert.Equal(("Rozmowy", 1), (tag.Tag.Name, tag.DocumentCount));
        Assert.Equal(linked.Id, Assert.Single(archive.Documents.List(new DocumentListQuery(TagIds: [tag.Tag.Id]))).Id);
        Assert.Equal(linked.Id, Assert.Single(archive.Documents.List(new DocumentListQuery(LinkedOutsiderId: outsider))).Id);
        Assert.Equal(1, archive.Documents.CountForOutsider(outsider));
        // The tag query in lower case still finds a tag stored with a capital letter.
        Assert.Single(archive.Find("tag:rozmowy").Hits);
        Assert.Single(archive.Search.Search(new DocumentSearchRequest("notatka", null, person.PersonKey, null, null, null)).Hits);
        Assert.Single(archive.Find("osoba:nowak").Hits);
    }

    [Fact]
    public async Task Metadata_edit_delete_restore_and_permanent_delete()
    {
        using var archive = new DocumentArchive();
        var doc = await archive.AddAndProcessAsync(archive.WritePdf("a.pdf", "Umowa najmu sali na kongres regionalny"), "Umowa");

        // The title passed in has spaces around it, and the assertion below expects them trimmed.
        archive.Documents.UpdateMetadata(doc.Id, new DocumentMetadataUpdate(" Umowa najmu ", new DateOnly(2024, 2, 1), "podpisana"));
        Assert.Equal(("Umowa najmu", "podpisana"), (archive.Documents.Get(doc.Id)!.Title, archive.Documents.Get(doc.Id)!.Notes));

        // Delete is soft: the document leaves the normal list but is still listed with
        // DeletedOnly. The test updates the search index itself after both Delete and Restore.
        archive.Documents.Delete(doc.Id);
        await archive.Index.RemoveAsync(doc.Id, CancellationToken.None);
        Assert.Empty(archive.Documents.List(new DocumentListQuery()));
        Assert.Single(archive.Documents.List(new DocumentListQuery(DeletedOnly: true)));
        Assert.Empty(archive.Find("kongres").Hits);

        archive.Documents.Restore(doc.Id);
        await archive.Index.IndexAsync(doc.Id, CancellationToken.None);
        Assert.Single(archive.Find("kongres").Hits);

        // Permanent deletion removes the record, the original file and the thumbnail.
        archive.Documents.DeletePermanently(doc.Id);
        Assert.Null(archive.Documents.Get(doc.Id));
        Assert.False(archive.Files.OriginalExists(doc.Id, doc.Extension) || archive.Files.ThumbnailExists(doc.Id));
    }

    [Fact]
    public async Task Retry_with_forced_ocr_reads_the_pdf_pages_again()
    {
        using var archive = new DocumentArchive();
        var doc = await archive.AddAndProcessAsync(archive.WritePdf("a.pdf", "PROTOKÓŁ ZEBRANIA STARSZYCH"), "Protokół");
        // The first pass read the PDF text layer, so no OCR confidence is recorded yet.
        Assert.Null(doc.OcrMeanConfidence);

        // Forcing OCR and running the processor again replaces the page text with OCR text and
        // records a confidence between 50 and 100.
        archive.Documents.RequestProcessing(doc.Id, forceOcr: true);
        await archive.Processor.ProcessAsync(doc.Id, new Progress<ProcessingEvent>(), CancellationToken.None);

        var again = archive.Documents.Get(doc.Id)!;
        Assert.Equal(TextSource.Ocr, again.Pages.Single().Source);
        Assert.Contains("ZEBRANIA", again.Pages.Single().Text);
        Assert.InRange(again.OcrMeanConfidence!.Value, 50, 100);
    }

    [Fact]
    public async Task Scanned_pages_become_one_new_pdf_document()
    {
        using var archive = new DocumentArchive();
        // A scanner that returns blank pages is enough here, because only the page count and the
        // completion event are checked.
        var session = new ScanSessionViewModel(new BlankPageScannerService(), new ScannedPagesPdfAssembler(), new NoStatus());
        string? pdf = null;
        session.Completed += path => pdf = path;

        await session.ScanPageCommand.ExecuteAsync(null);
        await session.ScanPageCommand.ExecuteAsync(null);
        // Finishing must raise Completed with the path of the assembled PDF and clear the
        // session's pages.
        await session.FinishCommand.ExecuteAsync(null);

        Assert.NotNull(pdf);
        Assert.Empty(session.Pages);
        var doc = await archive.AddAndProcessAsync(pdf, "Skan");
        // Two scanned pages must become one PDF document of two pages.
        Assert.Equal((DocumentKind.Pdf, 2, ProcessingStatus.Done), (doc.Kind, doc.PageCount, doc.Status));
        // The assembled file lies outside the archive, so the test deletes it itself.
        File.Delete(pdf);
    }

    /// <summary>
    /// Polish field aliases become index field names and "DO" becomes "TO". Dates become yyyyMMdd,
    /// so "01.02.2024" turns into "20240201", and "*" stays an open end. Tag values are lower-cased
    /// and stripped of diacritics, and both person aliases expand into an OR over two person
    /// fields.
    /// </summary>
    [Theory]
    [InlineData("tytuł:umowa", "title:umowa")]
    [InlineData("treść:dar notatki:x", "content:dar notes:x")]
    [InlineData("data:[01.02.2024 DO 2024-03-05]", "date:[20240201 TO 20240305]")]
    [InlineData("data:[* DO 31.12.2023]", "date:[* TO 20231231]")]
    [InlineData("tag:\"Świadectwo Ł\"", "tag:\"swiadectwo l\"")]
    [InlineData("zakład:Wronki", "(person_text:Wronki OR person_text_folded:Wronki)")]
    [InlineData("(osoba:Nowak)", "((person_text:Nowak OR person_text_folded:Nowak))")]
    [InlineData("[a DO b]", "[a TO b]")]
    public void Polish_aliases_translate_to_index_fields(string raw, string expected) =>
        Assert.Equal(expected, SearchQueryBuilder.TranslateAliases(raw));

    /// <summary>
    /// "umowa AND najem" parses normally. An unbalanced parenthesis switches to a literal search
    /// that still contains the words.
    /// </summary>
    [Fact]
    public void Invalid_syntax_falls_back_to_literal_search()
    {
        var analyzer = CdmAnalyzers.Create();
        Assert.False(SearchQueryBuilder.Parse("umowa AND najem", analyzer).UsedSyntaxFallback);
        var parsed = SearchQueryBuilder.Parse("umowa (najem", analyzer);
        Assert.True(parsed.UsedSyntaxFallback);
        Assert.Contains("najem", parsed.ParsedQuery);
    }

    [Fact]
    public async Task Queue_runs_each_pending_document_once_and_reports_idle()
    {
        using var archive = new DocumentArchive();
        // The document is added directly, without processing, so it is still pending when the
        // queue recovers.
        var pending = await archive.Documents.AddAsync(new NewDocument(archive.WritePdf("a.pdf", "x"), "A", true, false, [], [], null, null), CancellationToken.None);
        var processor = new CountingProcessor();
        await using var queue = new DocumentProcessingQueue(processor, archive.Documents);
        var idle = new TaskCompletionSource();
        // Completes the wait when the queue reports Idle. InlineProgress runs the handler on the
        // reporting thread, unlike Progress<T>.
        queue.Subscribe(new InlineProgress(e => { if (e.Kind == ProcessingEventKind.Idle) idle.TrySetResult(); }));

        queue.Enqueue(pending.Id);
        // The id 999 is enqueued and then cancelled. Together with RecoverAsync, which also finds
        // the pending document, the assertion checks that only the real id runs and that it runs
        // once.
        queue.Enqueue(999);
        queue.CancelDocument(999);
        await queue.RecoverAsync(CancellationToken.None);
        // The timeout turns a queue that never goes idle into a failing test instead of a hung
        // one.
        await idle.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal([pending.Id], processor.Processed);
    }

    [Fact]
    public void Extraction_refuses_unknown_formats_and_reports_missing_files()
    {
        var registry = new Core.Features.Documents.Infrastructure.Extraction.DocumentTextExtractorRegistry();
        // GetTempFileName creates an empty .tmp file, which has an unsupported extension and must
        // be refused.
        var unknown = Path.GetTempFileName();
        try
        {
            Assert.Throws<NotSupportedException>(() => registry.Extract(unknown, CancellationToken.None));
            // A supported extension on a path that does not exist must report the missing file.
            Assert.Throws<FileNotFoundException>(() => registry.Extract(unknown + ".docx", CancellationToken.None));
            Assert.False(SupportedDocumentFormats.IsSupported("scan.backup"));
            // Extension matching ignores case, so ".XLSX" is detected as a spreadsheet.
            Assert.True(SupportedDocumentFormats.TryGetKind("Raport.XLSX", out var kind) && kind == DocumentKind.Spreadsheet);
        }
        finally
        {
            File.Delete(unknown);
        }
    }

    /// <summary>
    /// Discards every status report from the scan session.
    /// </summary>
    private sealed class NoStatus : IStatusReporter
    {
        public void Report(StatusSeverity severity, string message)
        {
        }
    }

    private sealed class InlineProgress(Action<ProcessingEvent> handler) : IProgress<ProcessingEvent>
    {
        public void Report(ProcessingEvent value) => handler(value);
    }

    /// <summary>
    /// Records each id it is asked to process and does no other work.
    /// </summary>
    private sealed class CountingProcessor : IDocumentProcessor
    {
        public List<int> Processed { get; } = [];

        public Task ProcessAsync(int id, IProgress<ProcessingEvent> progress, CancellationToken ct)
        {
            Processed.Add(id);
            return Task.CompletedTask;
        }
    }
}
