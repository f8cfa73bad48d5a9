namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// Imports the S-21 sheets of one person: a read-only scan with name matching, a dry-run
/// projection of the user's decisions, and the commit.
/// </summary>
public interface IPublisherS21ImportService
{
    Task<PublisherS21ScanResult> ScanAsync(IReadOnlyList<string> pdfPaths, int activeYear, CancellationToken cancellationToken = default);

    PublisherS21ImportOutcome Project(PublisherS21ImportSession session, PublisherS21ImportDecisions decisions);

    PublisherS21ImportOutcome Commit(PublisherS21ImportSession session, PublisherS21ImportDecisions decisions);
}
