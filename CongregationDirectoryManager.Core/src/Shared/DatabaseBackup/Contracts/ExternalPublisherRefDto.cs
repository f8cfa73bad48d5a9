namespace CongregationDirectoryManager.Core.Shared.DatabaseBackup.Contracts;

/// <summary>
/// The reference a backed-up row carries for an external publisher: the name pair plus the
/// home congregation.
/// </summary>
public sealed record ExternalPublisherRefDto
{
    /// <summary>Required; part of the reference pair.</summary>
    public string LastName { get; init; } = "";
    /// <summary>
    /// Part of record value equality: two references match only if last name, first name and home
    /// congregation all compare equal ordinally.
    /// </summary>
    public string FirstName { get; init; } = "";

    /// <summary>
    /// The external publisher's home congregation. Participates in record equality alongside the
    /// name pair.
    /// </summary>
    public string HomeCongregation { get; init; } = "";
}
