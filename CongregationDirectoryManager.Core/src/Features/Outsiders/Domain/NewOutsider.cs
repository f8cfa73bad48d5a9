namespace CongregationDirectoryManager.Core.Features.Outsiders.Domain;

/// <summary>What is needed to add a person from this congregation to the Outsiders.</summary>
public sealed record NewOutsider(
    string FullName,
    DateOnly? RemovalDate,
    string? Notes,
    string? ContactInfo,
    int? ResponsibleElderPublisherId,
    DateOnly Period1Deadline,
    DateOnly Period2Deadline);
