namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>A stored publisher a row may belong to, with the contact data stored for it now.</summary>
public sealed record ContactMatchCandidate(
    string Key,
    string DisplayName,
    string Address,
    string Phone,
    string Emergency,
    bool IsInactive);
