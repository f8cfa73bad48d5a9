namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// One scanned source-file row: the raw values as they appear on the sheet,
/// its split/normalized name, and the match decision.
/// </summary>
public sealed record ContactScanRow(
    int RowId,
    int RowNumber,
    string SheetName,
    string SourceFile,
    string Section,
    string SuggestedFirstName,
    string SuggestedLastName,
    ContactMatchStatus Status,
    string? MatchedPublisherKey,
    IReadOnlyList<ContactMatchCandidate> Candidates,
    string IncomingAddress,
    string IncomingPhone,
    string IncomingEmergency);
