namespace CongregationDirectoryManager.Core.Features.Outsiders.Domain;

/// <summary>
/// One elder eligible to be the responsible elder for a contact period.
/// </summary>
public sealed record ElderOption(int PublisherId, string DisplayName);
