/*
 * Round-trips the S-21 and S-88 PDF form wrappers through saving and reopening. Each test creates
 * a document from its template, sets typed properties, and saves to a temp file or a MemoryStream.
 * It then opens the result again and checks both the values that were set and the ones left
 * untouched. The S-21 test runs once per form version and also checks that Save after Open writes
 * back to the opened path. The last test opens each form's template as the other kind and expects
 * version detection to report Unknown.
 */
using JwPdfManagement.Documents.S21;
using JwPdfManagement.Documents.S88;
using Xunit;

namespace CongregationDirectoryManager.Tests.Pdf;

public sealed class PdfFormsTests
{
    [Theory]
    [InlineData(S21FormVersion.V11_23)]
    [InlineData(S21FormVersion.V11_21)]
    public void S21_filled_from_template_reads_back_after_save(S21FormVersion version)
    {
        // The Guid in the name keeps theory cases from sharing a file, and the finally block
        // deletes the file even when an assertion fails.
        var path = Path.Combine(Path.GetTempPath(), $"s21-{Guid.NewGuid():N}.pdf");
        try
        {
            // The inner using disposes the created document before Open reads the same path.
            using (var doc = S21Document.Create(version))
            {
                doc.ServiceYear = "2024";
                doc.PublisherName = "Kowalski Łukasz";
                doc.DateOfBaptism = "12.05.1990";
                doc.Gender = Gender.Female;
                doc.Hope = HopeDesignation.OtherSheep;
                // Appointments is a flags value; both bits are set so that the per-version
                // difference checked below can show up.
                doc.Appointments = AppointmentType.RegularPioneer | AppointmentType.SpecialPioneer;
                doc[ServiceMonth.September].ParticipatedInMinistry = true;
                doc[ServiceMonth.September].Hours = 52;
                doc[ServiceMonth.August].AuxiliaryPioneer = true;
                doc[ServiceMonth.August].BibleStudies = "3";
                doc[ServiceMonth.August].Remarks = "uwagi";
                doc.TotalHours = 600;
                doc.SaveAs(path);
            }

            using var reopened = S21Document.Open(path);
            Assert.Equal(version, reopened.Version);
            Assert.Equal("2024", reopened.ServiceYear);
            Assert.Equal("Kowalski Łukasz", reopened.PublisherName);
            Assert.Equal("12.05.1990", reopened.DateOfBaptism);
            // DateOfBirth was never set, so it must read back as null rather than as an empty
            // string.
            Assert.Null(reopened.DateOfBirth);
            Assert.Equal(Gender.Female, reopened.Gender);
            Assert.Equal(HopeDesignation.OtherSheep, reopened.Hope);
            // The legacy layout has no special-pioneer box, so that flag is dropped there.
            var expected = version == S21FormVersion.V11_23
                ? AppointmentType.RegularPioneer | AppointmentType.SpecialPioneer
                : AppointmentType.RegularPioneer;
            Assert.Equal(expected, reopened.Appointments);
            Assert.True(reopened[ServiceMonth.September].ParticipatedInMinistry);
            // Ticking one box of a month must not tick the other boxes of that month.
            Assert.False(reopened[ServiceMonth.September].AuxiliaryPioneer);
            Assert.Equal(52, reopened[ServiceMonth.September].Hours);
            Assert.True(reopened[ServiceMonth.August].AuxiliaryPioneer);
            Assert.False(reopened[ServiceMonth.August].ParticipatedInMinistry);
            Assert.Equal("3", reopened[ServiceMonth.August].BibleStudies);
            Assert.Equal("uwagi", reopened[ServiceMonth.August].Remarks);
            // A month left untouched reads back with null hours, not zero.
            Assert.Null(reopened[ServiceMonth.October].Hours);
            Assert.Equal(600, reopened.TotalHours);

            // Save writes back to the file the document was opened from.
            reopened.Gender = null;
            // Assigning null clears a field; the second Open proves the cleared values reached the
            // file.
            reopened[ServiceMonth.September].Hours = null;
            reopened.Save();
            using var again = S21Document.Open(path);
            Assert.Null(again.Gender);
            Assert.Null(again[ServiceMonth.September].Hours);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void S88_filled_from_template_reads_back_from_stream()
    {
        using var buffer = new MemoryStream();
        using (var doc = S88Document.Create())
        {
            // Midweek and Weekend are indexed by number, and each entry has its own service year,
            // per-month rows and totals.
            doc.Midweek[1].ServiceYear = "2023/2024";
            doc.Weekend[2].ServiceYear = "2024/2025";
            doc.Midweek[1][ServiceMonth.September].NumberOfMeetings = 4;
            doc.Midweek[1][ServiceMonth.September].TotalAttendance = 180;
            doc.Weekend[2][ServiceMonth.August].AverageEachWeek = 51;
            doc.Weekend[2].AverageTotal = 49;
            doc.SaveAs(buffer);
        }

        // The buffer is rewound so that Open starts at the beginning of the bytes SaveAs wrote.
        buffer.Position = 0;
        using var reopened = S88Document.Open(buffer);
        Assert.Equal(S88FormVersion.Current, reopened.Version);
        // The indexer taking S88MeetingType reaches the same table as the Midweek property.
        Assert.Equal("2023/2024", reopened[S88MeetingType.Midweek][1].ServiceYear);
        Assert.Null(reopened.Midweek[2].ServiceYear);
        Assert.Equal("2024/2025", reopened.Weekend[2].ServiceYear);
        Assert.Equal(4, reopened.Midweek[1][ServiceMonth.September].NumberOfMeetings);
        Assert.Equal(180, reopened.Midweek[1][ServiceMonth.September].TotalAttendance);
        // Weekend entry 1 was never written, so its August average stays null even though entry
        // 2's was set.
        Assert.Null(reopened.Weekend[1][ServiceMonth.August].AverageEachWeek);
        Assert.Equal(51, reopened.Weekend[2][ServiceMonth.August].AverageEachWeek);
        Assert.Equal(49, reopened.Weekend[2].AverageTotal);
    }

    [Fact]
    public void A_pdf_without_the_form_fields_is_unknown()
    {
        // An S-88 template has neither S-21 marker, and an S-21 template lacks the S-88 marker.
        using var s88 = new MemoryStream();
        using (var doc = S88Document.Create()) doc.SaveAs(s88);
        s88.Position = 0;
        using var asS21 = S21Document.Open(s88);
        Assert.Equal(S21FormVersion.Unknown, asS21.Version);
        // An unknown version has an empty label, not null.
        Assert.Equal(string.Empty, asS21.VersionLabel);

        using var s21 = new MemoryStream();
        using (var doc = S21Document.Create()) doc.SaveAs(s21);
        s21.Position = 0;
        using var asS88 = S88Document.Open(s21);
        Assert.Equal(S88FormVersion.Unknown, asS88.Version);
    }
}
