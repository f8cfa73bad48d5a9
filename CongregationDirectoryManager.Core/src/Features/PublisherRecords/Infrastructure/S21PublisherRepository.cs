/*
 * Loads publisher records from S-21 PDF files under a root directory and writes edits back to
 * those files. LoadAll scans the tree in parallel and checks that each file really resolves inside
 * the root. It reuses a cached parse when size, modification time and SHA-256 hash all match, and
 * otherwise parses the PDF and stages a cache entry. All staged entries and removals of stale keys
 * are written in one batch at the end. Monthly supplement data is overlaid after caching, so cache
 * entries hold PDF contents only. Saves write a temp file, check for a concurrent change, then
 * swap it in with File.Replace.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Shared;
using JwPdfManagement.Documents.S21;
using Microsoft.Win32.SafeHandles;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// Zbiór plików S-21 rozpoznawanych po wzorcu nazwy <c>S-21_*.pdf</c>.
/// </summary>
public sealed partial class S21PublisherRepository : IPublisherRepository
{
    /// <summary>
    /// EnumerateFiles is called with SearchOption.AllDirectories, so this pattern matches in every
    /// subdirectory, not just the root.
    /// </summary>
    private const string FilePattern = "S-21_*.pdf";

    /// <summary>
    /// Kept as given rather than canonicalised; LoadAll derives canonical and physical forms from
    /// it, while Reload passes it unchanged to ReadPublisher.
    /// </summary>
    private readonly string _rootDirectory;
    private readonly IPublisherCacheStore _cacheStore;
    private readonly IMonthlyServiceSupplementStore _supplementStore;

    public S21PublisherRepository(
        RootDirectory rootDirectory,
        IPublisherCacheStore cacheStore,
        IMonthlyServiceSupplementStore supplementStore)
    {
        // A null RootDirectory would otherwise fail on the Path access with a less clear
        // exception.
        ArgumentNullException.ThrowIfNull(rootDirectory);
        _rootDirectory = rootDirectory.Path;
        _cacheStore = cacheStore ?? throw new ArgumentNullException(nameof(cacheStore));
        _supplementStore = supplementStore ?? throw new ArgumentNullException(nameof(supplementStore));
    }

    public LoadResult LoadAll()
    {
        if (!Directory.Exists(_rootDirectory))
        {
            throw new DirectoryNotFoundException($"Katalog nie istnieje: {_rootDirectory}");
        }

        // This is the canonical form of the root. Cache keys are computed against it; the
        // containment check uses its resolved physical form.
        var canonicalRoot = Path.GetFullPath(_rootDirectory);
        // If the directory handle cannot be opened or resolved, the canonical path is used as the
        // containment root instead.
        var physicalRoot = ResolvePhysicalDirectory(canonicalRoot) ?? canonicalRoot;

        var files = new DirectoryInfo(_rootDirectory)
            .EnumerateFiles(FilePattern, SearchOption.AllDirectories)
            .ToList();

        // Jeden wczytany odczyt zamiast N wyszukiwań po SQLite z N otwarciami połączenia,
        // oraz jeden wczytany odczyt źródła prawdy zamiast wczytywania go dla każdego głosiciela.
        var cache = _cacheStore.LoadAll();
        var supplements = _supplementStore.LoadAll();

        // Each parallel iteration writes only its own slot i, so no lock is needed. Results keep
        // the enumeration order, and slots for failed or skipped files stay null.
        var parsed = new Publisher[files.Count];
        var failures = new ConcurrentBag<PublisherLoadFailure>();
        var upserts = new ConcurrentBag<PublisherCacheEntry>();
        // Used as a concurrent set; the byte value is ignored. It records every key seen this run
        // so that cache entries for files no longer present can be found afterwards.
        var seenKeys = new ConcurrentDictionary<string, byte>(StringComparer.Ordinal);

        Parallel.For(0, files.Count, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, i =>
        {
            var fileInfo = files[i];
            var pdfPath = fileInfo.FullName;
            try
            {
                // Checked per file because enumeration can descend through links. A file outside
                // the root is reported as a failure and never added to seenKeys, so any old cache
                // entry for it is later removed as stale.
                if (!IsInsideRoot(pdfPath, physicalRoot))
                {
                    failures.Add(new PublisherLoadFailure(pdfPath, "Plik poza katalogiem głównym — pominięto."));
                    return;
                }

                var relativeKey = PublisherPaths.ToRelativeKey(canonicalRoot, pdfPath);
                // Added before any hashing or parsing, so a file that exists but fails to parse
                // keeps its cache entry instead of being purged.
                seenKeys.TryAdd(relativeKey, 0);

                var currentSize = fileInfo.Length;
                var currentMtimeTicks = fileInfo.LastWriteTimeUtc.Ticks;

                // Size and modification time are only a cheap pre-filter. On a match the content
                // hash still decides, which means every file is read in full even on a cache hit.
                if (cache.TryGetValue(relativeKey, out var cached)
                    && cached.FileSize == currentSize
                    && cached.LastWriteTimeUtcTicks == currentMtimeTicks)
                {
                    var hash = ComputeFileHash(pdfPath);
                    if (string.Equals(hash, cached.ContentHash, StringComparison.Ordinal))
                    {
                        parsed[i] = ApplySupplement(cached.Publisher, supplements);
                        return;
                    }

                    // Same size and timestamp but different content: the file is reparsed, and the
                    // freshly computed hash is stored so the next run can match it.
                    parsed[i] = ApplySupplement(ParseAndStage(pdfPath, currentSize, currentMtimeTicks, hash, upserts), supplements);
                    return;
                }

                var newHash = ComputeFileHash(pdfPath);
                parsed[i] = ApplySupplement(ParseAndStage(pdfPath, currentSize, currentMtimeTicks, newHash, upserts), supplements);
            }
            catch (Exception ex)
            {
                failures.Add(new PublisherLoadFailure(pdfPath, ex.Message));
            }
        });

        // Cache keys that no enumerated, in-root file produced this run, such as a PDF that was
        // deleted or moved.
        var stale = cache.Keys.Where(k => !seenKeys.ContainsKey(k)).ToList();

        // Skips the store write entirely when nothing changed. Otherwise one ApplyChanges call
        // carries all upserts and deletions.
        if (upserts.Count > 0 || stale.Count > 0)
        {
            _cacheStore.ApplyChanges(upserts.ToList(), stale);
        }

        var builder = ImmutableArray.CreateBuilder<Publisher>(files.Count);
        foreach (var p in parsed)
        {
            if (p is not null)
            {
                builder.Add(p);
            }
        }

        // ConcurrentBag has no defined order, so failures are sorted by path to give a stable
        // result across runs.
        var failuresImmutable = failures.OrderBy(f => f.PdfPath, StringComparer.Ordinal).ToImmutableArray();

        return new LoadResult(builder.DrainToImmutable(), failuresImmutable);
    }

    /// <summary>
    /// Wymusza ponowny odczyt jednego pliku (np. po zapisie) i odświeża jego wpis cache'a.
    /// </summary>
    public Publisher Reload(string pdfPath)
    {
        ArgumentException.ThrowIfNullOrEmpty(pdfPath);

        try
        {
            // Non-repository exceptions from here on, including this one, are wrapped into
            // PublisherRepositoryException by the catch below.
            if (!File.Exists(pdfPath))
            {
                throw new FileNotFoundException($"Plik nie istnieje: {pdfPath}", pdfPath);
            }

            var publisher = ReadPublisher(pdfPath, _rootDirectory);
            // Runs after a successful read; RefreshCacheEntry swallows its own errors, so a cache
            // problem never fails the reload.
            RefreshCacheEntry(pdfPath, publisher);
            // Reads supplements straight from the store for this one publisher instead of using a
            // preloaded snapshot.
            return ApplySupplementFromStore(publisher);
        }
        catch (Exception ex) when (ex is not PublisherRepositoryException)
        {
            throw new PublisherRepositoryException(
                $"Nie udało się odczytać {Path.GetFileName(pdfPath)}: {ex.Message}", ex);
        }
    }

    private static string ComputeFileHash(string pdfPath)
    {
        using var stream = File.OpenRead(pdfPath);
        // Produces a 64-character lowercase hex SHA-256 digest, compared ordinally against the
        // cached hash.
        return Convert.ToHexStringLower(SHA256.HashData(stream));
    }

    private Publisher ParseAndStage(string pdfPath, long size, long mtimeTicks, string hash, ConcurrentBag<PublisherCacheEntry> upserts)
    {
        var publisher = ReadPublisher(pdfPath, _rootDirectory);
        // The entry holds the PDF-only Publisher; supplements are applied by the caller
        // afterwards, so they are never written into the cache.
        upserts.Add(new PublisherCacheEntry(size, mtimeTicks, hash, publisher));
        return publisher;
    }

    private void RefreshCacheEntry(string pdfPath, Publisher publisher)
    {
        try
        {
            var fileInfo = new FileInfo(pdfPath);
            var hash = ComputeFileHash(pdfPath);
            _cacheStore.ApplyChanges([new PublisherCacheEntry(fileInfo.Length, fileInfo.LastWriteTimeUtc.Ticks, hash, publisher)], []);
        }
        catch
        {
            // Cache to wyłącznie optymalizacja — niepowodzenie jego odświeżenia nie może cofnąć
            // udanego zapisu na dysk, który już nastąpił.
        }
    }

    public void SavePersonalInfo(string pdfPath, PersonalInfoEditData data)
    {
        ArgumentException.ThrowIfNullOrEmpty(pdfPath);
        AtomicSave(pdfPath, doc =>
        {
            doc.PublisherName = data.PersonName;
            doc.ServiceYear = data.ServiceYear;
            doc.DateOfBirth = data.DateOfBirth;
            doc.DateOfBaptism = data.DateOfBaptism;
            doc.Gender = data.Gender;
            doc.Hope = data.Hope;
            doc.Appointments = data.Appointments;
            doc.TotalHours = data.TotalHours;
            doc.TotalRemarks = data.TotalRemarks;
        });
    }

    public void SaveMonth(string pdfPath, MonthEditData data)
    {
        ArgumentException.ThrowIfNullOrEmpty(pdfPath);
        // Captured inside the save callback from the opened document, because the identity key and
        // service year are needed after AtomicSave returns.
        string? personName = null;
        string? dateOfBirth = null;
        string? dateOfBaptism = null;
        string? serviceYearRaw = null;
        AtomicSave(pdfPath, doc =>
        {
            var month = doc.GetMonth(data.Month);
            month.ParticipatedInMinistry = data.Participation == ServiceParticipation.Participated;
            month.BibleStudies = data.BibleStudies;
            month.AuxiliaryPioneer = data.AuxiliaryPioneer;
            month.Hours = data.Hours;
            month.Remarks = data.Remarks;

            personName = doc.PublisherName;
            dateOfBirth = doc.DateOfBirth;
            dateOfBaptism = doc.DateOfBaptism;
            serviceYearRaw = doc.ServiceYear;
        });

        // Zapis udany — informacje uzupełniające (brak sprawozdania, służba pełnoczasowa)
        // trafiają do własnego źródła prawdy.
        var personHash = PublisherIdentity.ComputeHash(personName, dateOfBirth, dateOfBaptism);
        // The parse result is discarded, and whatever value the out parameter holds is used as the
        // service-year key.
        _ = ServiceYearParsing.TryParseServiceYear(serviceYearRaw, out var serviceYearStartMonth);
        var supplement = new MonthlySupplement(data.Participation == ServiceParticipation.NotSubmitted, data.FullTimeService);
        // Reached only if AtomicSave returned normally, since it throws on any failure; a rejected
        // or failed PDF write therefore leaves the supplement store untouched.
        _supplementStore.Save(personHash, serviceYearStartMonth, data.Month, supplement);
    }

    private static Publisher ReadPublisher(string pdfPath, string rootDirectory)
    {
        using var document = S21Document.Open(pdfPath);

        var displayName = BuildDisplayName(pdfPath, document.PublisherName);
        var groupRelativePath = BuildRelativeGroupPath(pdfPath, rootDirectory);
        var details = BuildDetails(document);

        return new Publisher(displayName, pdfPath, groupRelativePath, details);
    }

    internal static string BuildDisplayName(string pdfPath, string? rawName)
    {
        if (!string.IsNullOrWhiteSpace(rawName))
        {
            // SwapNameParts moves the first word to the end, so a name like "A B C" becomes "B C
            // A" before title-casing.
            return DiacriticFolding.ToTitleCase(SwapNameParts(rawName));
        }

        var stem = Path.GetFileNameWithoutExtension(pdfPath);
        // Fallback when the PDF has no name: "S-21_Surname_Given_2.pdf" gives body
        // "Surname_Given_2". The trailing "_2" is numeric and is dropped, leaving "Surname_Given".
        // That splits into two parts and becomes "Given Surname" before title-casing.
        var body = stem.StartsWith("S-21_", StringComparison.OrdinalIgnoreCase) ? stem[5..] : stem;

        var lastUnderscore = body.LastIndexOf('_');
        // The condition lastUnderscore > 0 ignores a leading underscore. A non-numeric or empty
        // tail after the last underscore is kept as part of the name.
        if (lastUnderscore > 0 && int.TryParse(body[(lastUnderscore + 1)..], out _))
        {
            body = body[..lastUnderscore];
        }

        var parts = body.Split('_', 2, StringSplitOptions.RemoveEmptyEntries);

        return parts.Length == 2 ? DiacriticFolding.ToTitleCase($"{parts[1]} {parts[0]}") : DiacriticFolding.ToTitleCase(body);
    }

    private static string SwapNameParts(string name)
    {
        var parts = name.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);

        // With one word, or only blanks, the original untrimmed string is returned unchanged.
        return parts.Length == 2 ? $"{parts[1]} {parts[0]}" : name;
    }

    internal static string BuildRelativeGroupPath(string pdfPath, string rootDirectory)
    {
        var pdfDirectory = Path.GetDirectoryName(pdfPath) ?? rootDirectory;
        var relative = Path.GetRelativePath(rootDirectory, pdfDirectory);

        // A file directly in the root yields "." and maps to the empty group. Nested folders such
        // as "Group\Sub" become "Group/Sub".
        return relative == "." ? "" : relative.Replace('\\', '/');
    }

    /// <summary>
    /// Sprawdza, czy rezolwowana (fizyczna) ścieżka pliku mieści się w katalogu głównym — per plik,
    /// bo wyliczanie plików podąża po linkach w dół.
    /// </summary>
    private static bool IsInsideRoot(string pdfPath, string canonicalRoot)
    {
        var physical = ResolvePhysicalPath(pdfPath);
        if (physical is null)
        {
            return false;
        }

        // Comparisons ignore case, since Windows paths are compared here without regard to case.
        if (string.Equals(physical, canonicalRoot, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // The trailing separator prevents a sibling like "C:\Root2\x.pdf" from matching root
        // "C:\Root" on a bare prefix test.
        var prefix = canonicalRoot.EndsWith(Path.DirectorySeparatorChar)
            ? canonicalRoot
            : canonicalRoot + Path.DirectorySeparatorChar;

        return physical.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
    }

    private static string? ResolvePhysicalPath(string path)
    {
        try
        {
            // Opening the handle follows links, so the final path names the real target.
            // FileShare.ReadWrite lets this succeed even while another process has the file open
            // for writing.
            using var handle = File.OpenHandle(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, FileOptions.None, 0);
            return GetFinalPath(handle);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException or System.Security.SecurityException)
        {
            // Any path that cannot be opened or resolved yields null, and IsInsideRoot then treats
            // the file as outside the root.
            return null;
        }
    }

    private static string GetFinalPath(SafeFileHandle handle)
    {
        const uint flags = 0;
        // An empty buffer makes the API return the required length including the terminator; the
        // second call returns the number of characters written without it.
        var required = GetFinalPathNameByHandleW(handle, [], 0, flags);
        if (required == 0)
        {
            throw new IOException("GetFinalPathNameByHandleW failed.", System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error());
        }

        var buffer = new char[required];
        var written = GetFinalPathNameByHandleW(handle, buffer, (uint)buffer.Length, flags);
        // A result at least as large as the buffer means the path grew between the two calls and
        // did not fit.
        if (written == 0 || written >= buffer.Length)
        {
            throw new IOException("GetFinalPathNameByHandleW failed.", System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error());
        }

        var path = new string(buffer, 0, (int)written);

        // Usuwa prefiks "\\?\", aby ścieżka dała się porównać z kanonicznym katalogiem głównym.
        const string verbatimUncPrefix = @"\\?\UNC\";
        if (path.StartsWith(verbatimUncPrefix, StringComparison.OrdinalIgnoreCase))
        {
            return @"\\" + path[verbatimUncPrefix.Length..];
        }

        const string verbatimPrefix = @"\\?\";
        return path.StartsWith(verbatimPrefix, StringComparison.Ordinal) ? path[verbatimPrefix.Length..] : path;
    }

    private static string? ResolvePhysicalDirectory(string path)
    {
        const uint fileReadAttributes = 0x80;
        const uint shareAll = 0x7;
        const uint openExisting = 3;
        // Backup semantics is what lets CreateFileW open a handle to a directory rather than a
        // file.
        const uint backupSemantics = 0x02000000;
        try
        {
            using var handle = CreateFileW(path, fileReadAttributes, shareAll, IntPtr.Zero, openExisting, backupSemantics, IntPtr.Zero);
            return handle.IsInvalid ? null : GetFinalPath(handle);
        }
        catch (IOException)
        {
            return null;
        }
    }

    [System.Runtime.InteropServices.LibraryImport("kernel32.dll", EntryPoint = "CreateFileW", SetLastError = true, StringMarshalling = System.Runtime.InteropServices.StringMarshalling.Utf16)]
    private static partial SafeFileHandle CreateFileW(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

    [System.Runtime.InteropServices.LibraryImport("kernel32.dll", SetLastError = true, StringMarshalling = System.Runtime.InteropServices.StringMarshalling.Utf16)]
    private static partial uint GetFinalPathNameByHandleW(SafeFileHandle hFile, Span<char> lpszFilePath, uint cchFilePath, uint dwFlags);

    private static PublisherDetails BuildDetails(S21Document doc)
    {
        // One record is built per entry in ServiceMonthNames.All, so the month list has a fixed
        // length and order.
        var monthsBuilder = ImmutableArray.CreateBuilder<MonthlyRecord>(ServiceMonthNames.All.Length);

        foreach (var month in ServiceMonthNames.All)
        {
            var m = doc.GetMonth(month);
            monthsBuilder.Add(new MonthlyRecord(
                month,
                ServiceMonthNames.Map[month],
                m.ParticipatedInMinistry ? ServiceParticipation.Participated : ServiceParticipation.NotParticipated,
                m.BibleStudies, m.AuxiliaryPioneer, m.Hours,
                false,
                m.Remarks));
        }

        return new PublisherDetails(
            doc.PublisherName, doc.ServiceYear, doc.DateOfBirth, doc.DateOfBaptism,
            doc.Gender, doc.Hope, doc.Appointments,
            doc.TotalHours, doc.TotalRemarks,
            monthsBuilder.DrainToImmutable());
    }

    private static Publisher ApplySupplement(Publisher pdfOnly, MonthlySupplementSnapshot supplements)
    {
        var hash = PublisherIdentity.ComputeHash(pdfOnly.Details);
        _ = ServiceYearParsing.TryParseServiceYear(pdfOnly.Details.ServiceYear, out var serviceYearStartMonth);
        // Looks up the preloaded snapshot, so LoadAll makes no per-publisher store query.
        return ApplyMonthlySupplements(pdfOnly, supplements.Get(hash, serviceYearStartMonth));
    }

    private Publisher ApplySupplementFromStore(Publisher pdfOnly)
    {
        var hash = PublisherIdentity.ComputeHash(pdfOnly.Details);
        _ = ServiceYearParsing.TryParseServiceYear(pdfOnly.Details.ServiceYear, out var serviceYearStartMonth);
        return ApplyMonthlySupplements(pdfOnly, _supplementStore.Get(hash, serviceYearStartMonth));
    }

    private static Publisher ApplyMonthlySupplements(
        Publisher publisher,
        IReadOnlyDictionary<ServiceMonth, MonthlySupplement> monthly)
    {
        if (monthly.Count == 0)
        {
            return publisher; // Brak uzupełnień — bez przepisywania listy miesięcy.
        }

        // Defensive: Na wypadek gdybyśmy kiedyś wygenerowali rekord z default(ImmutableArray) zamiast pustej tablicy.
        var source = publisher.Details.Months;
        if (source.IsDefaultOrEmpty)
        {
            return publisher;
        }

        var builder = ImmutableArray.CreateBuilder<MonthlyRecord>(source.Length);
        foreach (var record in source)
        {
            if (monthly.TryGetValue(record.ServiceMonthKey, out var supplement))
            {
                // A participated month in the PDF always wins. Otherwise the supplement's
                // NotSubmitted flag chooses between NotSubmitted and NotParticipated, and
                // FullTimeService is taken from the supplement either way.
                var participation = record.Participation == ServiceParticipation.Participated
                    ? ServiceParticipation.Participated
                    : supplement.NotSubmitted ? ServiceParticipation.NotSubmitted : ServiceParticipation.NotParticipated;
                builder.Add(record with
                {
                    Participation = participation,
                    FullTimeService = supplement.FullTimeService,
                });
            }
            else
            {
                builder.Add(record); // Brak rekordu w źródle = brak uzupełnienia.
            }
        }

        // MoveToImmutable requires the count to equal the capacity. That holds because exactly one
        // record is added for each source record.
        return publisher with { Details = publisher.Details with { Months = builder.MoveToImmutable() } };
    }

    private static void AtomicSave(string pdfPath, Action<S21Document> applyChanges)
    {
        // Tymczasowy plik LEŻĄCY OBOK oryginału (ten sam wolumen => ReplaceFile/Move jest atomowe).
        // Synchronizator chmurowy widzi wyłącznie plik docelowy w pełni zapisany — nigdy nie zoczy połowy.
        var tempPath = pdfPath + ".tmp";
        // Captured before the document is opened, so any write by another program during the edit
        // changes the timestamp and is detected below.
        var validationStamp = File.GetLastWriteTimeUtc(pdfPath);
        try
        {
            using (var doc = S21Document.Open(pdfPath))
            {
                applyChanges(doc);
                // The using block closes the source document before the timestamp check and the
                // File.Replace call touch the original file.
                doc.SaveAs(tempPath);
            }

            // Wykrywanie konfliktu synchronizacji: jeśli znacznik czasu modyfikacji pliku na dysku
            // zmienił się od początku zapisu, odrzucamy nowy, napisany plik.
            if (File.GetLastWriteTimeUtc(pdfPath) != validationStamp)
            {
                throw new PublisherRepositoryException(
                    "Plik został zmieniony przez inny program podczas zapisu — zapis przerwany.",
                    new IOException("Konflikt zapisu wykryty przez znacznik czasu modyfikacji."));
            }

            // Zamiana atomowa: plik na miejscu nigdy nie jest pół-zapisany.
            File.Replace(tempPath, pdfPath, null);
        }
        catch (PublisherRepositoryException)
        {
            // Rethrown unchanged so the conflict message is not wrapped a second time by the
            // handler below.
            throw;
        }
        catch (Exception ex)
        {
            throw new PublisherRepositoryException(
                $"Nie udało się zapisać {Path.GetFileName(pdfPath)}: {ex.Message}", ex);
        }
        finally
        {
            // Zachowujemy wyłącznie zaktualizowany plik ostateczny — nie zostawiamy plików .tmp w katalogu grupy.
            try { if (File.Exists(tempPath)) File.Delete(tempPath); } catch { /* best effort */ }
        }
    }
}
