/*
 * Pairs a scan's preview with a session holding its parsed rows; only code in this assembly can
 * construct the session or read its rows.
 */
using System.Collections.Generic;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

public sealed record ContactScanResult(
    ContactImportPreview Preview,
    ContactImportSession Session);

public sealed class ContactImportSession
{
    internal ContactImportSession(IReadOnlyList<ContactScanRow> rows)
    {
        Rows = rows;
    }

    internal IReadOnlyList<ContactScanRow> Rows { get; }
}
