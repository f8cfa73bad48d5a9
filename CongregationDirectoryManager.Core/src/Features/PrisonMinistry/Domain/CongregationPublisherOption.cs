namespace CongregationDirectoryManager.Core.Features.PrisonMinistry.Domain;

/// <summary>
/// A publisher listed in the congregation's own directory, as offered by the
/// publisher picker. <paramref name="PublisherId" /> identifies the publisher
/// itself.
/// </summary>
public sealed record CongregationPublisherOption(int PublisherId, string DisplayName);
