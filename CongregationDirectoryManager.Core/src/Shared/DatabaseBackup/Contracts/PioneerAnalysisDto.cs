/*
 * Immutable record of per-year, per-publisher analysis flags, keyed by year and publisher identity
 * hash.
 */
namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

public sealed record PioneerAnalysisDto
{
    public int Year { get; init; }
    public string PublisherIdentityHash { get; init; } = "";
    public bool SpecialConsideration { get; init; }
    public bool LimitedCircumstances { get; init; }
    /// <summary>
    /// Nullable, so a record can carry no status value at all.
    /// </summary>
    public CongregationDirectoryManager.Core.Features.Reports.PioneerAnalysis.Domain.PioneerAnalysisStatus? StatusOverride { get; init; }
    /// <summary>
    /// Both help-conversation fields are nullable and independent, so either can be set without the
    /// other.
    /// </summary>
    public DateTime? HelpConversationDate { get; init; }
    public string? HelpConversationNotes { get; init; }
    public DateTime CreatedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }
}
