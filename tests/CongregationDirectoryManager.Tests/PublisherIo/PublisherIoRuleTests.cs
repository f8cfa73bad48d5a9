/*
 * Checks the parsing and matching helpers behind the imports, plus two cases that scan real files
 * built by PublisherIoFixture. xUnit creates this class per test, so each test gets a fresh
 * fixture folder and database, disposed with the instance.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.MonthlyReports;
using OfficeOpenXml;
using Xunit;

namespace CongregationDirectoryManager.Tests.PublisherIo;

/// <summary>The parsing and matching rules the imports rest on.</summary>
public sealed class PublisherIoRuleTests : IDisposable
{
    private readonly PublisherIoFixture _f = new();

    public void Dispose() => _f.Dispose();

    [Theory]
    [InlineData("S-21_Doe_Jane_2.pdf", "", "Jane Doe")]
    [InlineData("x.pdf", "KOWALSKI JAN", "Jan Kowalski")]
    public void Display_name_comes_from_the_card_else_from_the_file_name(string file, string name, string expected) =>
        Assert.Equal(expected, S21PdfParser.BuildDisplayName(file, name));

    [Fact]
    public void Form_field_names_and_cell_values_parse()
    {
        // Row fields are a letter, a row number and a suffix after the underscore; the document
        // marker field does not parse as a row.
        Assert.True(ContactPdfFormFields.TryParseRowField("c12_emergencyName", out var row, out var suffix));
        Assert.Equal((12, "emergencyName"), (row, suffix));
        Assert.False(ContactPdfFormFields.TryParseRowField(ContactPdfFormFields.DocMarkerField, out _, out _));
        Assert.True(MonthlyReportColumns.TryParseRowField("p3_godz", out row, out suffix) && row == 3 && suffix == "godz");
        // The padded month name is trimmed and gives ordinal 1.
        Assert.Equal(1, MonthlyReportColumns.ParseMonthOrdinal(" pazdziernik "));
        // "/Yes", a PDF checkbox value, counts as affirmative, and an empty cell is not negative.
        Assert.True(MonthlyReportColumns.IsAffirmative("/Yes") && MonthlyReportColumns.IsNegative("Nie") && !MonthlyReportColumns.IsNegative(""));
        // Entries split on semicolons; a trailing phone part becomes the phone, and an entry
        // without one gets an empty phone.
        Assert.Equal(new[] { ("Anna Nowak", "+48 600"), ("Jan", "") },
            EmergencyContactParser.ParseAll("Anna Nowak +48 600; Jan").Select(e => (e.Name, e.Phone)));
    }

    [Fact]
    public async Task Kartoteka_pairs_swapped_names_with_the_same_dates_and_merges_them_when_asked()
    {
        // The same person appears in two groups with the name order swapped and a year apart; both
        // cards have the same default dates.
        _f.Card("kartoteka/Grupa 1", "Kowalski Jan", 1);
        _f.Card("kartoteka/Grupa 2", "Jan Kowalski", 2, year: PublisherIoFixture.Year - 1);
        var service = new KartotekaImportService(_f.Factory);
        var scan = await service.ScanAsync(_f.At("kartoteka"));
        var pair = Assert.Single(scan.Preview.DuplicateCandidates);

        var summary = await service.CommitAsync(scan.Session, new ImportDecisions(PublisherIoFixture.Year,
            scan.Preview.Directories.ToDictionary(d => d.RelativePath, d => new DirectoryDecision(d.DefaultKind, d.SuggestedNumber)),
            new Dictionary<string, DuplicateResolution> { [pair.PairKey] = DuplicateResolution.Merge }));

        // Merging gives one publisher with one year added and one skipped.
        Assert.Equal((1, 1, 1), (summary.ImportedPublishers, summary.AddedYears, summary.SkippedYears));
    }

    [Fact]
    public async Task Contact_rows_match_by_name_in_either_order_and_same_names_are_ambiguous()
    {
        // Two cards under one name with different birth dates make that name ambiguous. The other
        // card is matched although the sheet writes its name in the other order, and the third
        // sheet name has no card.
        _f.Card("kartoteka/Grupa 1", "Kowalski Jan", 0);
        _f.Card("kartoteka/Grupa 1", "Nowak Anna", 0, birth: "01.01.1970");
        _f.Card("kartoteka/Grupa 2", "Nowak Anna", 0, birth: "02.02.1990");
        await _f.ImportKartotekaAsync();
        // A header row, then one name per row in column A.
        var sheet = _f.At("kontakty.xlsx");
        using (var package = new ExcelPackage())
        {
            var ws = package.Workbook.Worksheets.Add("Kontakty");
            ws.Cells[1, 1].Value = "Nazwisko i imię";
            ws.Cells[2, 1].Value = "Jan Kowalski";
            ws.Cells[3, 1].Value = "Nowak Anna";
            ws.Cells[4, 1].Value = "Zieliński Adam";
            package.SaveAs(new FileInfo(sheet));
        }

        // Scan only builds a preview; nothing is committed here.
        var scan = new ContactImportService(_f.Factory, new ContactSheetReader(new ExcelContactSheetReader(), new ContactPdfSheetReader())).Scan([sheet]);

        Assert.Equal(new[] { ContactMatchStatus.Matched, ContactMatchStatus.Ambiguous, ContactMatchStatus.Unmatched },
            scan.Preview.Rows.Select(r => r.Status));
    }
}
