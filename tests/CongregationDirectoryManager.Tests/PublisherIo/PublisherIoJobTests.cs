/*
 * Tests each file job end to end against a real database by way of a PublisherIoFixture: the
 * fixture writes S-21 card PDFs into folders, the kartoteka import turns them into publishers and
 * service-year cards, and each test then runs one export or import service and checks the files it
 * wrote or the rows it stored. Several tests also drive the matching wizard or page view model,
 * with a PublisherHost standing in for IDialogService so that file pickers and error dialogs
 * return canned answers. xUnit builds the class anew for every test, so each test gets its own
 * fixture and disposes it.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Application.GroupManagement;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.CircuitOverseerVisit;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.GroupList;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Features.Settings.Domain;
using CongregationDirectoryManager.Core.Features.Settings.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Desktop.Shell.ViewModels;
using JwPdfManagement.Documents.S21;
using Microsoft.EntityFrameworkCore;
using OfficeOpenXml;
using PdfSharp.Pdf;
using PigDocument = UglyToad.PdfPig.PdfDocument;
using Xunit;

namespace CongregationDirectoryManager.Tests.PublisherIo;

/// <summary>One test a job: each runs the project's own services on files made here and reads back what was written.</summary>
public sealed class PublisherIoJobTests : IDisposable
{
    /// <summary>
    /// A fresh fixture per test instance, so no test sees another's files or database rows.
    /// </summary>
    private readonly PublisherIoFixture _f = new();

    public void Dispose() => _f.Dispose();

    [Fact]
    public async Task Kartoteka_import_makes_groups_and_inactive_cards()
    {
        // The folder name decides placement: a card under "Grupa 2" lands in service group 2, one
        // under "Nieczynni" becomes an inactive card; 10 hours go to month 0.
        _f.Card("kartoteka/Grupa 2", "Kowalski Jan", 10);
        _f.Card("kartoteka/Nieczynni", "Nowak Anna", 0);
        // A file named like an S-21 card but holding no PDF must count as exactly one failure
        // without stopping the two real cards.
        File.WriteAllText(_f.At("kartoteka", "Grupa 2", "S-21_broken.pdf"), "not a pdf");

        var summary = await _f.ImportKartotekaAsync();

        Assert.Equal(2, summary.ImportedPublishers);
        Assert.Single(summary.Failures);
        using var db = _f.Factory.CreateDbContext();
        var card = db.ServiceYearCards.Include(c => c.Publisher).Include(c => c.ServiceGroup).Include(c => c.Months).Single();
        // The card's "surname first-name" becomes the display name "Jan Kowalski"; the 10 hours
        // read back from service month 0.
        Assert.Equal(("Jan Kowalski", 2, 10), (card.Publisher.DisplayName, card.ServiceGroup!.Number, card.Months.Single(m => m.ServiceMonth == 0).Hours));
        Assert.Equal("Anna Nowak", db.InactiveCards.Include(c => c.Publisher).Single().Publisher.DisplayName);
    }

    [Fact]
    public async Task S21_export_writes_cards_that_read_back()
    {
        // With the regular-pioneer appointment, the expected exported file name below carries the
        // "_PS" suffix.
        _f.Card("kartoteka/Grupa 1", "Kowalski Jan", 12, appointments: AppointmentType.RegularPioneer);
        await _f.ImportKartotekaAsync();

        var summary = await new KartotekaExportService(_f.Factory).ExportServiceYearAsync(PublisherIoFixture.Year, _f.At("out"), includeInactive: true);

        Assert.Equal((1, 0), (summary.Exported, summary.Failed));
        // The card written from month 0's 12 hours must read back as September's 12 hours, under
        // the group folder "Grupa 1".
        using var doc = S21Document.Open(_f.At("out", "Grupa 1", "S-21_Kowalski_Jan_PS.pdf"));
        Assert.Equal(("Kowalski Jan", 12, "2024"), (doc.PublisherName, doc[ServiceMonth.September].Hours, doc.ServiceYear));
    }

    [Fact]
    public async Task S21_import_of_one_publisher_fills_the_matched_card_and_refuses_a_non_S21_file()
    {
        _f.Card("kartoteka/Grupa 1", "Kowalski Jan", 0);
        await _f.ImportKartotekaAsync();
        // The card already holds 0 hours; this sheet brings 7 for month 1, which the commit must
        // write into the matched card.
        var sheet = _f.Card("sheets", "Kowalski Jan", 7, month: 1);
        var other = _f.At("sheets", "notes.pdf");
        // A valid PDF with one blank page but no S-21 form, so the scan must list it as a failure
        // rather than reject the whole batch.
        using (var plain = new PdfDocument()) { plain.AddPage(); plain.Save(other); }
        var service = new PublisherS21ImportService(_f.Factory);

        var scan = await service.ScanAsync([sheet, other], PublisherIoFixture.Year);
        var outcome = service.Commit(scan.Session, new PublisherS21ImportDecisions(PublisherIoFixture.Year, scan.ExactMatch!.PublisherKey, 1));

        Assert.Equal(other, Assert.Single(scan.Failures).Source);
        Assert.Equal(PublisherS21CardAction.Fill, Assert.Single(outcome.Years).Action);
        using var db = _f.Factory.CreateDbContext();
        Assert.Equal(7, db.MonthlyRecords.Single(m => m.ServiceMonth == 1).Hours);

        // The card is marked deleted before the wizard run, and the wizard must still report one
        // filled card for the year.
        db.ServiceYearCards.Single().IsDeleted = true;
        db.SaveChanges();
        using var host = new Publishers.PublisherHost();
        // The canned answer makes PickFilesCommand receive the sheet without opening a dialog.
        host.Answer<IReadOnlyList<string>>(nameof(IDialogService.OpenS21PdfFilesAsync), [sheet]);
        var wizard = new PublisherS21ImportWizardViewModel(service, host.Fake<IDialogService>(),
            new EfActiveServiceYearProvider(_f.Factory, new EfSettingsStore(_f.Factory)), _ => Task.CompletedTask);
        await wizard.PickFilesCommand.ExecuteAsync(null);
        wizard.NextCommand.Execute(null);
        await wizard.CommitCommand.ExecuteAsync(null);
        Assert.Equal($"1 ({PublisherIoFixture.Year})", wizard.ResultFilledCardsText);
    }

    [Fact]
    public async Task Monthly_report_exported_filled_and_imported_from_excel_and_protected_pdf()
    {
        _f.Card("kartoteka/Grupa 1", "Kowalski Jan", 0);
        await _f.ImportKartotekaAsync();
        // Format Both with password "tajne" writes an xlsx and a PDF for the one group, hence (1,
        // 2).
        var export = await new MonthlyReportExportService(_f.Factory).ExportAsync(
            new MonthlyReportExportRequest(PublisherIoFixture.Year, 1, MonthlyReportFormat.Both, _f.At("reports"), "tajne"));
        Assert.Equal((1, 2), (export.GroupsExported, export.FilesWritten));
        var xlsx = Directory.GetFiles(_f.At("reports"), "*.xlsx").Single();
        var pdf = Directory.GetFiles(_f.At("reports"), "*.pdf").Single();
        using (var package = new ExcelPackage(new FileInfo(xlsx), "tajne"))
        {
            var ws = package.Workbook.Worksheets[0];
            // Row 5 is the publisher's row: column 2 gets "Tak" and column 5 the hours, 15, that
            // the import must store.
            ws.Cells[5, 2].Value = "Tak";
            ws.Cells[5, 5].Value = "15";
            package.Save("tajne");
        }

        using (var form = PdfSharp.Pdf.IO.PdfReader.Open(pdf, "tajne", PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify))
        {
            // The PDF copy is filled separately with 20 hours, so each file's import can be told
            // apart by the stored value.
            form.AcroForm!.Fields["p1_godz"]!.Value = new PdfString("20");
            form.Save(pdf);
        }

        var service = new MonthlyReportImportService(_f.Factory, new MonthlyReportSheetReader(new ExcelMonthlyReportReader(), new PdfMonthlyReportReader()));
        // Scanning a protected workbook with no password must raise the password-required
        // exception instead of returning an empty scan.
        Assert.Throws<MonthlyReportPasswordRequiredException>(() => service.Scan([xlsx]));
        var passwords = new Dictionary<string, string> { [xlsx] = "tajne", [pdf] = "tajne" };
        // Each file is scanned and committed on its own; the PDF's commit overwrites the
        // workbook's 15 hours with 20.
        foreach (var (file, hours) in new[] { (xlsx, 15), (pdf, 20) })
        {
            var scan = service.Scan([file], passwords);
            var row = Assert.Single(scan.Preview.Rows);
            Assert.Equal(MonthlyReportMatchStatus.Matched, row.Status);
            var summary = service.Commit(scan.Session, new MonthlyReportDecisions([], []));
            Assert.Equal(1, summary.RowsWritten);
            using var db = _f.Factory.CreateDbContext();
            Assert.Equal(hours, db.MonthlyRecords.Single(m => m.ServiceMonth == 1).Hours);
        }
    }

    [Fact]
    public async Task Monthly_report_import_refuses_a_file_that_is_no_workbook_then_marks_the_values_that_are_no_number_and_writes_the_rest()
    {
        _f.Card("kartoteka/Grupa 1", "Kowalski Jan", 0);
        _f.Card("kartoteka/Grupa 1", "Nowak Adam", 0, birth: "02.02.1982");
        await _f.ImportKartotekaAsync();
        await new MonthlyReportExportService(_f.Factory).ExportAsync(
            new MonthlyReportExportRequest(PublisherIoFixture.Year, 2, MonthlyReportFormat.Xlsx, _f.At("r"), null));
        var file = Directory.GetFiles(_f.At("r")).Single();
        using (var package = new ExcelPackage(new FileInfo(file)))
        {
            // Columns 3, 5 and 6 hold Bible studies, hours and remarks; row 5 gets two values that
            // are no number and a valid remark.
            var ws = package.Workbook.Worksheets[0];
            (ws.Cells[5, 3].Value, ws.Cells[5, 5].Value, ws.Cells[5, 6].Value) = ("abc", "-5", "zdrowie");
            (ws.Cells[6, 3].Value, ws.Cells[6, 5].Value) = ("2", "12");
            package.Save();
        }

        using var host = new Publishers.PublisherHost();
        var page = new MonthlyReportImportViewModel(
            new MonthlyReportImportService(_f.Factory, new MonthlyReportSheetReader(new ExcelMonthlyReportReader(), new PdfMonthlyReportReader())),
            host.Fake<IDialogService>(), new EfActiveServiceYearProvider(_f.Factory, new EfSettingsStore(_f.Factory)), _ => Task.CompletedTask);
        var errors = new List<string>();
        // The second argument of ShowErrorAsync is the message; collecting it lets the test check
        // the refusal without a dialog.
        host.Answers["ShowErrorAsync"] = a => { errors.Add((string)a[1]!); return Task.CompletedTask; };
        File.WriteAllText(_f.At("notatka.xlsx"), "to nie jest arkusz");
        // A text file with an xlsx extension must raise one error and leave no section behind.
        await page.AddPathsAsync([_f.At("notatka.xlsx")]);
        Assert.StartsWith("Nie udało się zaimportować sprawozdań", Assert.Single(errors));
        Assert.Empty(page.Sections);
        await page.AddPathsAsync([file]);

        var section = page.Sections.Single();
        var rows = section.AllRows;
        Assert.Equal(["Adam Nowak", "Jan Kowalski"], rows.Select(r => r.Row.Raw.DisplayName));
        Assert.Equal((true, true, true), (rows[0].HasWarnings, rows[0].StudiesWarn, rows[0].HoursWarn));
        Assert.Equal($"Studia biblijne: „abc” nie jest liczbą.{Environment.NewLine}Godziny: „-5” nie jest liczbą.", rows[0].IssueSummary);
        Assert.False(rows[1].HasWarnings);
        var year = section.YearText;
        // Entering an incomplete year and then restoring the original must leave the section ready
        // to import.
        section.YearText = "202";
        section.YearText = year;
        Assert.True(section.IsReady);
        await page.ImportCommand.ExecuteAsync(null);
        // Adam's row writes only its remark (its two bad numbers are skipped) and Jan's writes
        // hours and studies: 2 reports, 1 + 2 = 3 fields.
        Assert.Equal((2, 3), (page.Result!.SavedReports, page.Result.SavedFields));
        using var db = _f.Factory.CreateDbContext();
        // Adam's record keeps only "zdrowie", Jan's holds 12 hours and studies "2".
        Assert.Equal([("zdrowie", null, null), (null, 12, "2")], db.MonthlyRecords.Where(m => m.ServiceMonth == 2)
            .OrderBy(m => m.Hours).AsEnumerable().Select(m => (m.Remarks, m.Hours, m.BibleStudies)));
    }

    [Fact]
    public async Task Contacts_exported_to_excel_and_pdf_and_imported_back_by_key()
    {
        _f.Card("kartoteka/Grupa 1", "Kowalski Jan", 0);
        await _f.ImportKartotekaAsync();
        var export = new ContactExportService(_f.Factory);
        var xlsx = _f.At("Kontakty.xlsx");
        var pdf = _f.At("Kontakty.pdf");
        await export.ExportAsync(new ContactExportRequest(xlsx, ContactExportFormat.Excel, false, ""));
        // The same contacts also go to an editable PDF, read back below to check its name column.
        await export.ExportAsync(new ContactExportRequest(pdf, ContactExportFormat.Pdf, false, "", EditablePdf: true));
        using (var package = new ExcelPackage(new FileInfo(xlsx)))
        {
            package.Workbook.Worksheets[0].Cells[2, 2].Value = "ul. Długa 1";
            package.Workbook.Worksheets[0].Cells[2, 3].Value = "600 100 200";
            package.Save();
        }

        var reader = new ContactSheetReader(new ExcelContactSheetReader(), new ContactPdfSheetReader());
        // The PDF reads back one contact, named surname first as on the card.
        Assert.Equal("Kowalski Jan", Assert.Single(reader.Read(pdf)).Name);
        var service = new ContactImportService(_f.Factory, reader);
        var scan = service.Scan([xlsx]);
        var row = Assert.Single(scan.Preview.Rows);
        // Address and phone are applied and the third field is left untouched, so the commit
        // writes 2 fields for 1 publisher.
        var apply = new ContactFieldDecision(true, row.IncomingAddress);
        var summary = service.Commit(scan.Session, new ContactImportDecisions([new ContactRowDecision(row.RowId, ContactRowAction.Update,
            row.MatchedPublisherKey, row.SuggestedFirstName, row.SuggestedLastName, apply, new ContactFieldDecision(true, row.IncomingPhone), ContactFieldDecision.None)]));

        Assert.Equal((1, 2), (summary.UpdatedPublishers, summary.FieldsWritten));
        using var db = _f.Factory.CreateDbContext();
        var publisher = db.Publishers.Include(p => p.Phones).Single();
        Assert.Equal(("ul. Długa 1", "600 100 200"), (publisher.Address, publisher.Phones.Single().Value));

        using var host = new Publishers.PublisherHost();
        host.Answer<IReadOnlyList<string>>(nameof(IDialogService.OpenContactFilesAsync), [xlsx]);
        var wizard = new ContactImportWizardViewModel(service, host.Fake<IDialogService>(), _ => Task.CompletedTask);
        await wizard.AddFilesCommand.ExecuteAsync(null);
        await wizard.NextCommand.ExecuteAsync(null);
        // After the commit every row already matches what is stored, so this filter must hide the
        // only section.
        wizard.FilterAllRowsMatchedStorageState = true;
        Assert.True(Assert.Single(wizard.ReviewSections).IsHidden);
    }

    [Fact]
    public async Task Group_list_and_circuit_overseer_visit_files_list_the_group()
    {
        _f.Card("kartoteka/Grupa 1", "Kowalski Jan", 5, appointments: AppointmentType.RegularPioneer);
        _f.Card("kartoteka/Grupa 1", "Nowak Piotr", 0, birth: "02.02.1990");
        await _f.ImportKartotekaAsync();

        var groupList = _f.At("lista.pdf");
        // The group list is built from a hand-made snapshot rather than from the database, with
        // Jan set as an elder and group overseer.
        var jan = new GroupMemberView(1, "k1", "Jan Kowalski", AppointmentType.Elder, false);
        var snapshot = new GroupManagementSnapshot(PublisherIoFixture.Year,
            [new ServiceGroupView(1, 1, "Grupa 1", jan, null, [jan, new GroupMemberView(2, "k2", "Piotr Nowak", AppointmentType.None, false)], [])], [], []);
        GroupListPdfWriter.Write(groupList, GroupListDocumentBuilder.Build(snapshot, new CongregationProfile("Północ", "123", ""), new DateOnly(2024, 9, 1), false));
        // The visit export reads the database: one group file plus an S-21 card for each of its
        // two publishers.
        var visit = await new CircuitOverseerVisitExportService(new CoVisitProjectionService(_f.Factory), new KartotekaExportService(_f.Factory))
            .ExportAsync(new CircuitOverseerVisitExportRequest(PublisherIoFixture.Year, _f.At("visit"), false, false, false, false, false, null));

        Assert.Contains("Jan Kowalski", Text(groupList));
        Assert.Equal((1, 2), (visit.FileCount, visit.CardsExported));
        // Jan's regular-pioneer card makes the group file count one regular pioneer.
        Assert.Contains("Pionierzy stali (1)", Text(_f.At("visit", "Grupa_1.pdf")));
        // The cards go into a "Grupa_1" folder beside the group's "Grupa_1.pdf".
        Assert.Equal(2, Directory.GetFiles(_f.At("visit", "Grupa_1"), "S-21_*.pdf").Length);
    }

    /// <summary>
    /// Joins the text of all pages with PdfPig so that assertions can look for phrases anywhere in
    /// the document.
    /// </summary>
    private static string Text(string pdf)
    {
        using var doc = PigDocument.Open(pdf);
        return string.Join("\n", doc.GetPages().Select(p => p.Text));
    }
}
