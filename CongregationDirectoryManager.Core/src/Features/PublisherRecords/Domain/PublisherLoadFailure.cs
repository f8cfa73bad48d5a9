namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Domain;

/// <summary>An individual publisher record that could not be loaded, with its source and the reason.</summary>
public sealed record PublisherLoadFailure(string Source, string Reason);
