using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// Live progress for the export pipeline: <see cref="Processed"/> of
/// <see cref="Total"/> publishers done, the one in flight being <see cref="CurrentName"/>.
/// </summary>
public sealed record ExportProgress(int Processed, int Total, string CurrentName);

/// <summary>
/// Outcome of the export pipeline: <see cref="Exported"/> records exported;
/// <see cref="Failed"/> records could not be processed, each described by a
/// <see cref="PublisherLoadFailure"/> in <see cref="Failures"/>.
/// </summary>
public sealed record ExportSummary(
    int Exported,
    int Failed,
    IReadOnlyList<PublisherLoadFailure> Failures);

/// <summary>
/// Outcome of the import pipeline's first phase: the read-only
/// <see cref="Preview"/> plus the <see cref="Session"/> the publishers were
/// parsed from.
/// </summary>
public sealed record ImportScanResult(ImportPreview Preview, ImportSession Session);

/// <summary>
/// What an import scan found in an archive folder — directories to classify,
/// service years to commit, swapped-name duplicates to review, and the files
/// that failed to parse.
/// </summary>
public sealed record ImportPreview(
    int TotalFiles,
    int ParsedPublisherCount,
    IReadOnlyList<DetectedDirectory> Directories,
    IReadOnlyList<DetectedServiceYear> ServiceYears,
    IReadOnlyList<SwappedNameCandidate> DuplicateCandidates,
    IReadOnlyList<PublisherLoadFailure> ParseFailures);

/// <summary>
/// One archive folder found by the import, identified by its path relative to
/// the scanned root, with a default kind, a suggested number and the count of
/// files it holds.
/// </summary>
public sealed record DetectedDirectory(
    string RelativePath, DirectoryKind DefaultKind, int SuggestedNumber, int FileCount);

/// <summary>
/// A service year found in the archive: <paramref name="Year"/> is its label
/// and <see cref="CardCount"/> how many cards reported it.
/// </summary>
public sealed record DetectedServiceYear(int Year, int CardCount);
