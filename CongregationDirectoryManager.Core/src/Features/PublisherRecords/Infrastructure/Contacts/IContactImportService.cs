namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// Reads contact sheets, matches their rows to stored publishers and writes the chosen fields.
/// A protected file throws <see cref="ContactSheetPasswordRequiredException"/>; the caller asks
/// for the password and scans again with it in <paramref name="passwords"/> (keyed by path).
/// </summary>
public interface IContactImportService
{
    ContactScanResult Scan(IReadOnlyList<string> filePaths, IReadOnlyDictionary<string, string>? passwords = null);

    ContactImportSummary Commit(
        ContactImportSession session,
        ContactImportDecisions decisions,
        IProgress<ContactImportProgress>? progress = null);
}
