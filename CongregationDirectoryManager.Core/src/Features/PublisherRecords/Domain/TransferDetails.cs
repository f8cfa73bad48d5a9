namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>
/// The user-entered transfer tracking details, kept separate from <see cref="TransferRequest"/>'s
/// other fields.
/// </summary>
public sealed record TransferDetails(string? DestinationCongregation,
                                     string? SecretaryContact,
                                     string? Notes,
                                     DateOnly? DocumentsSentDate);
