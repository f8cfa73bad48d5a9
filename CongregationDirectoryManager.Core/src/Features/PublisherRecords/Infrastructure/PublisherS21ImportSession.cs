namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

using JwPdfManagement.Documents.S21;
using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>Opaque session returned by <see cref="PublisherRecordsService.ScanS21PdfsAsync"/> and consumed by
/// <see cref="PublisherRecordsService.ImportS21PdfsAsync"/>. Carries the already-parsed files so import does
/// not re-parse the PDFs a second time. Its parse state is kept opaque to preserve the Core → JW boundary.</summary>
public sealed class PublisherS21ImportSession
{
    /// <summary>
    /// Internal so only this assembly can build a session, which keeps the parsed S-21 types out of
    /// callers' reach.
    /// </summary>
    internal PublisherS21ImportSession(
        IReadOnlyList<ParsedPublisher> parsed,
        string exactMatchKey)
    {
        // Stored as given; an empty list is accepted here, and CanImport on the scan result guards
        // against importing nothing.
        Parsed = parsed;
        ExactMatchKey = exactMatchKey;
    }

    /// <summary>
    /// The parsed files from the scan, reused at import so the PDFs are read only once.
    /// </summary>
    internal IReadOnlyList<ParsedPublisher> Parsed { get; }

    /// <summary>Publisher key of the exact (name+DOB) match computed at scan time, or <see langword="null"/>.
    /// Captured during the read-only scan so the decisions dialog can pre-check the exact match without
    /// re-querying the repository.</summary>
    internal string ExactMatchKey { get; }
}

/// <summary>One file accepted by an S-21 scan, used by import and the dialog's file list.</summary>
public sealed record PublisherS21File(string Path, string DisplayName, int ServiceYear);

/// <summary>The single publisher read from the S-21 inputs.</summary>
public sealed record PublisherS21Person(
    string DisplayName,
    string DateOfBirth,
    string DateOfBaptism,
    Gender? Gender);

/// <summary>An existing publisher shown in the S-21 import dialog.</summary>
public sealed record PublisherS21Match(
    string PublisherKey,
    string DisplayName,
    string DateOfBirth,
    string DateOfBaptism,
    bool IsDeleted,
    bool IsInactive,
    int? ActiveYearGroupNumber);

/// <summary>Everything the S-21 import dialog needs before the user makes a decision.</summary>
public sealed record PublisherS21ScanResult(
    PublisherS21ImportSession Session,
    IReadOnlyList<PublisherS21File> Files,
    IReadOnlyList<PublisherLoadFailure> Failures,
    string? BlockingError,
    PublisherS21Person Person,
    PublisherS21Match? ExactMatch,
    IReadOnlyList<PublisherS21Match> NameCandidates,
    IReadOnlyList<int> ActiveYearGroupNumbers)
{
    /// <summary>
    /// Import needs at least one accepted file and no blocking error; failures on individual files
    /// alone do not block it.
    /// </summary>
    public bool CanImport => BlockingError == null && Files.Count > 0;
}

/// <summary>The user's explicit choices for an S-21 import. <paramref name="ActiveYear"/> is the service year
/// that becomes the publisher's active YearGroup — usually the S-21, but the user may change it.</summary>
public sealed record PublisherS21ImportDecisions(
    int ActiveYear,
    string? TargetPublisherKey,
    int? GroupNumber);
