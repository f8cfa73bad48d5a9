/*
 * Exports publisher contact details as a workbook or PDF form without blocking the caller.
 * ExportAsync checks the request and runs Export on the thread pool. Export gets its blocks from
 * BuildBlocks, then writes them either as one sheet to a single file or as one file per block.
 * BuildBlocks reads one service year in a fresh context and builds each block's rows through Rows
 * and SheetName.
 */
using CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Persistence;
using CongregationDirectoryManager.Core.Shared;
using CongregationDirectoryManager.Core.Shared.Persistence;
using Microsoft.EntityFrameworkCore;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// Implements <see cref="IContactExportService"/>: the publishers of a service year (and, when
/// asked, the inactive ones) with their address, phones and emergency contacts, written as an
/// Excel workbook or an editable PDF form, as one file or one file per block.
/// </summary>
public sealed class ContactExportService : IContactExportService
{
    private const string ActiveHeading = "Głosiciele";
    private const string InactiveHeading = "Nieczynni";
    private const string UngroupedHeading = "Bez grupy";

    private readonly IDbContextFactory<CdmDbContext> _factory;

    public ContactExportService(IDbContextFactory<CdmDbContext> factory)
    {
        ArgumentNullException.ThrowIfNull(factory);
        _factory = factory;
    }

    public Task<ContactExportSummary> ExportAsync(ContactExportRequest request, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentException.ThrowIfNullOrWhiteSpace(request.Destination);
        // The token also goes to Task.Run, so a request that is already cancelled never starts.
        return Task.Run(() => Export(request, cancellationToken), cancellationToken);
    }

    private ContactExportSummary Export(ContactExportRequest request, CancellationToken ct)
    {
        // All blocks are built before any file is written; the exported count is the sum of rows
        // over all blocks, so groups of 5 and 7 plus 3 inactive give 15.
        var blocks = BuildBlocks(request);
        var exported = blocks.Sum(b => b.Rows.Count);
        var extension = request.Format == ContactExportFormat.Excel ? ".xlsx" : ".pdf";
        var grouped = request.Layout == ContactExportLayout.ByGroup;

        // In single-file mode Destination is a file path, and its folder is created when the path
        // names one.
        if (!request.SeparateFilePerGroup)
        {
            var directory = Path.GetDirectoryName(request.Destination);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            Write(request, request.Destination, [new ContactExportSheet("Kontakty", blocks)], grouped);
            return new ContactExportSummary(exported, request.Destination, request.Format, 1, request.EditablePdf);
        }

        // In per-block mode Destination is a folder, and each file is named from its block heading
        // with spaces turned into underscores, so the ungrouped block becomes
        // Kontakty_Bez_grupy.pdf.
        Directory.CreateDirectory(request.Destination);
        foreach (var block in blocks)
        {
            // Cancellation is checked only between files, so files already written stay on disk.
            ct.ThrowIfCancellationRequested();
            var path = Path.Combine(request.Destination, "Kontakty_" + block.Heading.Replace(' ', '_') + extension);
            Write(request, path, [new ContactExportSheet(block.Heading, [block])], grouped);
        }

        // The file count is one per block; the by-group layout with no publishers has no blocks
        // and writes nothing.
        return new ContactExportSummary(exported, request.Destination, request.Format, blocks.Count, request.EditablePdf);
    }

    private static void Write(ContactExportRequest request, string path, IReadOnlyList<ContactExportSheet> sheets, bool grouped)
    {
        // Only the Excel writer receives the grouped flag.
        if (request.Format == ContactExportFormat.Excel)
            ContactExcelWriter.Write(path, sheets, request.Password, grouped);
        else
            ContactEditablePdfWriter.Write(path, sheets, request.Password);
    }

    /// <summary>The blocks in print order: one alphabetical list, or groups by number then the ungrouped; inactive last.</summary>
    internal List<ContactExportBlock> BuildBlocks(ContactExportRequest request)
    {
        using var db = _factory.CreateDbContext();
        // Uses the requested year, else the highest stored year, else 0 when no service year
        // exists.
        var year = request.ServiceYear ?? db.ServiceYears.Select(y => (int?)y.Year).Max() ?? 0;
        var transferred = db.TransferredPublisherIds();
        // Only undeleted cards of that year are loaded, so a non-empty Cards list means a card
        // this year; transferred publishers are removed in memory after loading.
        var publishers = db.Publishers.AsNoTracking()
            .Include(p => p.Phones)
            .Include(p => p.EmergencyContacts)
            .Include(p => p.InactiveCard)
            .Include(p => p.Cards.Where(c => !c.IsDeleted && c.ServiceYear.Year == year)).ThenInclude(c => c.ServiceGroup)
            .AsSplitQuery()
            .ToList()
            .Where(p => !transferred.Contains(p.Id))
            .ToList();

        // An undeleted inactive card puts a publisher here even if they also have a card this
        // year, and it keeps them out of the active list.
        var inactive = publishers.Where(p => p.InactiveCard is { IsDeleted: false }).ToList();
        var active = publishers.Where(p => p.Cards.Count > 0 && !inactive.Contains(p)).ToList();

        var blocks = new List<ContactExportBlock>();
        if (request.Layout == ContactExportLayout.ByGroup)
        {
            // Blocks follow the group number of the first loaded card; a missing group sorts last
            // through int.MaxValue, so keys 2, null, 1 print as 1, 2, then the ungrouped block.
            foreach (var group in active.GroupBy(p => p.Cards[0].ServiceGroup?.Number).OrderBy(g => g.Key ?? int.MaxValue))
            {
                var heading = group.Key is int n ? ServiceGroupNaming.Label(n) : UngroupedHeading;
                blocks.Add(new ContactExportBlock(heading, false, Rows(group, heading)));
            }
        }
        else
        {
            blocks.Add(new ContactExportBlock(ActiveHeading, false, Rows(active, ActiveHeading)));
        }

        // The inactive block comes last, only when requested and not empty.
        if (request.IncludeInactive && inactive.Count > 0)
            blocks.Add(new ContactExportBlock(InactiveHeading, true, Rows(inactive, InactiveHeading)));

        return blocks;
    }

    /// <summary>
    /// Phones are joined with commas and emergency contacts with semicolons, the same separators
    /// the import splits on. The identity hash travels as the row key, which the import tries to
    /// match before names.
    /// </summary>
    private static List<ContactExportRow> Rows(IEnumerable<PublisherEntity> publishers, string heading) =>
        publishers
            .Select(p => new ContactExportRow(
                SheetName(p),
                p.Address,
                string.Join(", ", p.Phones.Select(x => x.Value)),
                string.Join("; ", p.EmergencyContacts.Select(e => $"{e.Name} {e.Phone}".Trim())),
                p.IdentityHash))
            .OrderBy(r => r.Name, NameCollation.Comparer)
            .ToList();

    /// <summary>The sheet shows "Surname First" (the S-21 order) in title case.</summary>
    internal static string SheetName(PublisherEntity publisher) =>
        string.IsNullOrWhiteSpace(publisher.PersonName)
            ? publisher.DisplayName
            : DiacriticFolding.ToTitleCase(publisher.PersonName.Trim());
}
