namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure.Contacts;

/// <summary>
/// A row the scan could not interpret.
/// </summary>
public sealed record ContactRowFailure(int RowNumber, string Name, string Reason, string SourceFile = "");
