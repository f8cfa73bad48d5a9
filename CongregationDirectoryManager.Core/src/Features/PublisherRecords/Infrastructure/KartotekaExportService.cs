/*
 * Exports S-21 card documents either for one publisher or for every card of a service year. Each
 * export runs on the thread pool with its own `CdmDbContext` from the factory. Entities are mapped
 * through `S21CardMapper` and written with `S21DocumentWriter`. The year export loads and maps
 * every card first, then writes them one by one into group subfolders with names unique per
 * folder. It reports progress, records a failure for each card that fails, and stops on
 * cancellation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;
using JwPdfManagement.Documents.S21;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

public sealed class KartotekaExportService : IKartotekaExportService
{
    /// <summary>
    /// A factory rather than one context, so each export creates and disposes its own context and
    /// concurrent exports share no tracking state.
    /// </summary>
    private readonly IDbContextFactory<CdmDbContext> _factory;

    public KartotekaExportService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    public Task ExportPublisherAsync(string publisherKey, int year, string destinationFilePath, CancellationToken cancellationToken = default)
    {
        // Argument checks run before `Task.Run`, so bad input throws from the call itself instead
        // of faulting the returned task.
        ArgumentException.ThrowIfNullOrEmpty(publisherKey);
        ArgumentException.ThrowIfNullOrEmpty(destinationFilePath);

        return Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();
            // The context lives only for this one export and is disposed when the lambda ends.
            using var ctx = _factory.CreateDbContext();

            // Query filters are bypassed, so soft deletion is checked by hand here and in the
            // filtered card includes. Matching is on `IdentityHash`, and a missing publisher
            // throws `KartotekaExportException`.
            var entity = ctx.Publishers
                .IgnoreQueryFilters() // karta nieczynnego też musi się dać wyeksportować
                .Where(p => !p.IsDeleted && p.IdentityHash == publisherKey)
                .Include(p => p.InactiveCard).ThenInclude(c => c.Months)
                .Include(p => p.Cards.Where(c => !c.IsDeleted)).ThenInclude(c => c.ServiceYear)
                .Include(p => p.Cards.Where(c => !c.IsDeleted)).ThenInclude(c => c.Months)
                .AsSplitQuery()
                .FirstOrDefault()
                ?? throw new KartotekaExportException($"Nie znaleziono głosiciela do eksportu (klucz: {publisherKey}).");

            // Karta nieczynnego wygrywa ze służbową.
            var inactiveCard = entity.InactiveCard is { IsDeleted: false } ? entity.InactiveCard : null;
            // A non-deleted inactive card is exported regardless of `year`. Otherwise the first
            // card whose service year equals `year` is used, and none matching throws.
            var dto = inactiveCard is not null
                ? S21CardMapper.MapInactive(entity, inactiveCard)
                : S21CardMapper.MapActive(entity, entity.Cards.FirstOrDefault(c => c.ServiceYear is not null && c.ServiceYear.Year == year)
                    ?? throw new KartotekaExportException($"Głosiciel '{entity.DisplayName}' nie ma karty S-21 na rok {year}."));

            // The whole card goes to exactly the caller's path, with no folder or name logic.
            S21DocumentWriter.Write(destinationFilePath, dto);
        }, cancellationToken);
    }

    public Task<ExportSummary> ExportServiceYearAsync(
        int year,
        string destinationFolder,
        bool includeInactive,
        IProgress<ExportProgress>? progress = null,
        CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrEmpty(destinationFolder);

        // Only the folder is checked; `year` is passed on as given.
        return Task.Run(() => ExportServiceYearCore(year, destinationFolder, includeInactive, progress, cancellationToken), cancellationToken);
    }

    private ExportSummary ExportServiceYearCore(int year, string destinationFolder, bool includeInactive, IProgress<ExportProgress>? progress, CancellationToken cancellationToken)
    {
        // Both sets outlive the context: transferred publishers are dropped from both lists, and
        // publishers with an inactive card are dropped from the active list.
        HashSet<int> transferredIds;
        HashSet<string> inactiveIds;
        using (var ctx = _factory.CreateDbContext())
        {
            transferredIds = PublisherTransferQueries.TransferredPublisherIds(ctx);

            // Loaded fully, then filtered in memory against `transferredIds`, which is an
            // in-memory set.
            var inactiveCards = ctx.InactiveCards
                .Where(c => c.Publisher != null && !c.Publisher.IsDeleted)
                .Include(c => c.Publisher)
                .Include(c => c.Months)
                .AsSplitQuery()
                .ToList()
                .Where(c => !transferredIds.Contains(c.PublisherId)) // przeniesieni głosiciele nie są eksportowani
                .ToList();
            // Built even when `includeInactive` is false. So a publisher with an inactive card and
            // a card for `year` gets no file at all in that case.
            inactiveIds = inactiveCards.Select(c => c.Publisher!.IdentityHash).ToHashSet(StringComparer.Ordinal);

            var activeCards = ctx.ServiceYearCards
                .Where(c => c.ServiceYear != null && c.ServiceYear.Year == year && c.Publisher != null)
                .Include(c => c.Publisher)
                .Include(c => c.ServiceYear)
                .Include(c => c.ServiceGroup)
                .Include(c => c.Months)
                .AsSplitQuery()
                .ToList()
                .Where(c => !inactiveIds.Contains(c.Publisher!.IdentityHash) && !transferredIds.Contains(c.PublisherId))
                .ToList();

            // (folder, dto, displayName) per card.
            var items = new List<(string FolderName, S21ExportCard Dto, string DisplayName)>(
                activeCards.Count + (includeInactive ? inactiveCards.Count : 0));
            // All mapping happens inside the context scope, before any file is written.
            foreach (var card in activeCards)
            {
                // Cards with no service group have an empty folder name and are written straight
                // into `destinationFolder`.
                var folderName = card.ServiceGroup is { } group ? ServiceGroupNaming.Label(group.Number) : "";
                items.Add((folderName, S21CardMapper.MapActive(card.Publisher!, card), card.Publisher!.DisplayName));
            }
            if (includeInactive)
            {
                foreach (var card in inactiveCards)
                {
                    // Inactive cards all share one fixed subfolder.
                    items.Add(("Nieczynni", S21CardMapper.MapInactive(card.Publisher!, card), card.Publisher!.DisplayName));
                }
            }

            // `done` counts written files, while `processed` counts every attempted item, failures
            // included.
            int total = items.Count;
            int done = 0;
            var failures = new List<PublisherLoadFailure>();
            // Keyed by full folder path and compared case-insensitively, like the name sets, so
            // names that differ only in case still get a suffix.
            var usedNamesPerFolder = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            int processed = 0;

            foreach (var (folderName, dto, displayName) in items)
            {
                // Outside the try, so cancellation escapes the loop instead of being recorded as a
                // failure. Files already written stay.
                cancellationToken.ThrowIfCancellationRequested();
                // Reports how many items are finished before this one, so the first report is 0 of
                // total.
                progress?.Report(new ExportProgress(processed, total, displayName));
                try
                {
                    var folderPath = string.IsNullOrEmpty(folderName)
                        ? destinationFolder
                        : Path.Combine(destinationFolder, folderName);
                    Directory.CreateDirectory(folderPath);

                    if (!usedNamesPerFolder.TryGetValue(folderPath, out var used))
                    {
                        used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        usedNamesPerFolder[folderPath] = used;
                    }
                    // Regularny pionier dostaje "_PS" w nazwie pliku (S-21_{Imię}_{Nazwisko}_PS.pdf).
                    bool isPioneer = dto.Appointments.HasFlag(AppointmentType.RegularPioneer);
                    // Uniqueness covers only names chosen in this run, not files already in the
                    // folder.
                    var fileName = UniqueFileName(used, BuildFileName(dto.PersonName, displayName, isPioneer));

                    S21DocumentWriter.Write(Path.Combine(folderPath, fileName), dto);
                    done++;
                }
                catch (Exception ex)
                {
                    // Only the message is kept, and the loop goes on with the next card.
                    failures.Add(new PublisherLoadFailure(displayName, ex.Message));
                }
                processed++;
            }

            // The final report has a null name and `processed` equal to `total`, unless
            // cancellation threw earlier.
            progress?.Report(new ExportProgress(processed, total, null));
            int successful = done;
            return new ExportSummary(successful, failures.Count, failures);
        }
    }

    // ----- Nazewnictwo pliku -----------------------------------------------------------------

    // "S-21_{Imię}_{Nazwisko}.pdf".
    internal static string BuildFileName(string? personName, string displayName, bool isRegularPioneer = false)
    {
        // For the person name "Anna Maria Nowak", the tokens join to "Anna_Maria_Nowak".
        // Underscores become spaces for title-casing and back again.
        string rendered;
        if (!string.IsNullOrWhiteSpace(personName))
        {
            var tokens = personName.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            rendered = tokens.Length >= 2
                ? tokens[0] + "_" + string.Join('_', tokens.Skip(1))
                : tokens[0];
            // Title Case, żeby nazwiska pisane wielkimi literami trafiły do pliku jak na karcie papierowej.
            rendered = DiacriticFolding.ToTitleCase(rendered.Replace('_', ' ')).Replace(' ', '_');
        }
        else
        {
            // The fallback display name is used without title-casing; only its spaces become
            // underscores.
            rendered = displayName.Trim().Replace(' ', '_');
        }

        var safe = Sanitize(rendered);
        // Applies when every character was invalid or trimmed away, so the name never becomes
        // "S-21_.pdf".
        if (safe.Length == 0) safe = "Glosiciel";

        // The suffix is added after sanitizing, so the trimming of `_` cannot strip it.
        var suffix = isRegularPioneer ? "_PS" : "";
        return $"S-21_{safe}{suffix}.pdf";
    }

    private static string Sanitize(string value)
    {
        // The invalid set comes from the running platform, so it can differ between operating
        // systems.
        var invalid = Path.GetInvalidFileNameChars();
        var clean = new string(value.Where(c => Array.IndexOf(invalid, c) < 0).ToArray());
        // Edge trimming turns "Nowak_." into "Nowak", leaving the inner underscores alone.
        return clean.Trim('_', '.', ' ');
    }

    private static string UniqueFileName(HashSet<string> used, string fileName)
    {
        // `Add` both checks the name and claims it. A repeat "S-21_Jan_Kowalski.pdf" becomes
        // "S-21_Jan_Kowalski_2.pdf", then `_3`, and so on.
        if (used.Add(fileName)) return fileName;
        var stem = Path.GetFileNameWithoutExtension(fileName);
        var ext = Path.GetExtension(fileName);
        var i = 2;
        while (true)
        {
            var candidate = $"{stem}_{i}{ext}";
            if (used.Add(candidate)) return candidate;
            i++;
        }
    }
}

/// <summary>
/// Thrown when no publisher matches the key, or when there is neither an inactive card nor a card
/// for the requested year.
/// </summary>
public sealed class KartotekaExportException : Exception
{
    public KartotekaExportException(string message) : base(message)
    {
    }
}
