namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>Stage of a kartoteka import: reading the PDF files, then writing the database.</summary>
public enum ImportPhase
{
    Reading,
    Saving,
}
