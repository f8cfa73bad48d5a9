using CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// The first seven values have no defaults, so every caller must supply them.
/// </summary>
public sealed record ImportCommitSummary(
    int ImportedPublishers,
    int AddedYears,
    int SkippedYears,
    IReadOnlyList<PublisherLoadFailure> Failures,
    IReadOnlyList<CorrectedYear> CorrectedYears,
    int MergedDuplicates,
    int KeptSeparateDuplicates,
    // Phase 4: count of brand-new PublisherGroup rows created by this
    // commit. Zero for a re-import that finds every publisher already
    // grouped (the common steady-state case).
    int NewGroups = 0,
    // Phase 4: count of freshly imported rows that joined an existing
    // group via a name+(birth month/year) match rather than a
    // from-scratch new group.
    int MatchedGroups = 0,
    // Phase 4: count of pre-existing PublisherRecord rows whose
    // GroupId pointer was actually moved as a result of this commit,
    // including via a newly created structural group. Counts an
    // individual publisher ONCE, even if its assigned group was
    // eventually merged into another group in the same commit via
    // an explicit operator confirmation or a structural-group
    // reconciliation merge (e.g. three publishers that imported as
    // independent new groups, are linked by an operator to an
    // existing group, and the link later discovers they structurally
    // connect — all four count as one regrouped publisher here).
    int RegroupedPublishers = 0,
    // Proclaimers Excel-auxiliary-pioneer cross-reference conflicts.
    IReadOnlyList<AuxiliaryPioneerMismatch>? AuxiliaryPioneerMismatches = null)
{
    /// <summary>
    /// Declaring this property replaces the one the record would generate from the nullable
    /// parameter, so readers never see null: an omitted or null argument becomes an empty list.
    /// </summary>
    public IReadOnlyList<AuxiliaryPioneerMismatch> AuxiliaryPioneerMismatches { get; init; } =
        AuxiliaryPioneerMismatches ?? Array.Empty<AuxiliaryPioneerMismatch>();

    /// <summary>
    /// Leaves the optional counts at zero, and the mismatch list becomes empty through the coalesce
    /// above.
    /// </summary>
    public static ImportCommitSummary Empty { get; } = new(0, 0, 0, Array.Empty<PublisherLoadFailure>(), Array.Empty<CorrectedYear>(), 0, 0);
}

/// <summary>
/// The reviewable result of parsing an import source, ready to commit.
/// Holds exactly one parsed source (the single final root, or a single
/// year-folder for the one-folder-import path).
/// </summary>
public sealed class ImportSession
{
    /// <summary>
    /// Internal, so sessions are created only inside this assembly. The lists are stored as given,
    /// not copied.
    /// </summary>
    internal ImportSession(
        string rootDirectory,
        IReadOnlyList<ParsedPublisher> parsed,
        IReadOnlyList<PublisherLoadFailure> parseFailures)
    {
        RootDirectory = rootDirectory;
        Parsed = parsed;
        ParseFailures = parseFailures;
    }

    public string RootDirectory { get; }
    internal IReadOnlyList<ParsedPublisher> Parsed { get; }
    internal IReadOnlyList<PublisherLoadFailure> ParseFailures { get; }
}
