namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>Backup DTO for <c>ExternalPublisherEntity</c>.</summary>
public sealed record ExternalPublisherDto
{
    /// <summary>Required; together with <see cref="FirstName"/> identifies the publisher.</summary>
    public string LastName { get; init; } = "";
    /// <summary>
    /// Together with LastName identifies the publisher. Empty, not null, when unknown, so the
    /// null-skipping backup options still write it.
    /// </summary>
    public string FirstName { get; init; } = "";

    /// <summary>The publisher's home congregation.</summary>
    public string HomeCongregation { get; init; } = "";

    /// <summary>
    /// Phone and email default to empty strings, so they always appear in each serialized row.
    /// </summary>
    public string Phone { get; init; } = "";

    public string Email { get; init; } = "";

    /// <summary>Free-text notes.</summary>
    public string Notes { get; init; } = "";

    /// <summary>UTC creation timestamp; restored faithfully so sort-by-date-added survives a round-trip.</summary>
    public DateTime CreatedAtUtc { get; init; }

    /// <summary>UTC last-edit timestamp; restored faithfully.</summary>
    public DateTime UpdatedAtUtc { get; init; }
}
