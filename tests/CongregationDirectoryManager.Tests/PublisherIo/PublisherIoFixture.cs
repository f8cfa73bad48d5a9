/*
 * Gives PublisherIo tests a temp folder with its own migrated SQLite database and writes S-21 PDFs
 * into subfolders for import. ImportKartotekaAsync runs the scan-then-commit import, keeping each
 * directory's suggested kind and number and giving no duplicate resolutions. Dispose deletes the
 * whole folder, database included.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;
using CongregationDirectoryManager.Core.Shared.Persistence;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Tests.PublisherIo;

/// <summary>A temporary database and folder; S-21 cards written into it and imported as a kartoteka.</summary>
public sealed class PublisherIoFixture : IDisposable
{
    /// <summary>
    /// The service year used both for default cards and as the import's target year.
    /// </summary>
    public const int Year = 2024;

    public PublisherIoFixture()
    {
        // Dir is set by its property initializer before the constructor body runs, so the database
        // path here is valid.
        Factory = new CdmDbContextFactory($"Data Source={Path.Combine(Dir, "cdm.db")};Pooling=False");
        Factory.EnsureMigrated();
    }

    public string Dir { get; } = Directory.CreateTempSubdirectory("cdm-io-").FullName;
    public CdmDbContextFactory Factory { get; }

    /// <summary>
    /// Joins Dir with any number of parts; At("kartoteka") is the root the import scans.
    /// </summary>
    public string At(params string[] parts) => System.IO.Path.Combine([Dir, .. parts]);

    /// <summary>Writes an S-21 card (one month's hours and participation, September by default) under <paramref name="folder"/>.</summary>
    public string Card(string folder, string personName, int hours, string birth = "01.01.1980", int year = Year,
        AppointmentType appointments = AppointmentType.None, int month = 0)
    {
        Directory.CreateDirectory(At(folder));
        // Spaces in the name become underscores; "A B" with year 2024 gives S-21_A_B_2024.pdf.
        var file = At(folder, $"S-21_{personName.Replace(' ', '_')}_{year}.pdf");
        // Apart from the parameters, each card carries the same fixed values and uses the V11_23
        // layout.
        S21DocumentWriter.Write(file, new S21ExportCard(personName, birth, "01.01.2000", Gender.Male, year.ToString(),
            HopeDesignation.OtherSheep, appointments, "", S21FormVersion.V11_23,
            [new S21ExportMonth(month, ServiceParticipation.Participated, "1", false, hours, "")]));
        return file;
    }

    /// <summary>Imports the "kartoteka" folder: "Grupa N" folders as groups, the rest inactive.</summary>
    public async Task<ImportCommitSummary> ImportKartotekaAsync()
    {
        var service = new KartotekaImportService(Factory);
        var scan = await service.ScanAsync(At("kartoteka"));
        // Each directory keeps the defaults the scan proposed.
        var directories = scan.Preview.Directories.ToDictionary(d => d.RelativePath, d => new DirectoryDecision(d.DefaultKind, d.SuggestedNumber));
        // The empty map gives no duplicate pair a resolution.
        return await service.CommitAsync(scan.Session, new ImportDecisions(Year, directories, new Dictionary<string, DuplicateResolution>()));
    }

    public void Dispose() => Directory.Delete(Dir, recursive: true);
}
