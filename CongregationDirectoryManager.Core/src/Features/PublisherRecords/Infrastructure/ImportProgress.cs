namespace CongregationDirectoryManager.Core.Features.PublisherRecords.Infrastructure;

/// <summary>
/// Reports file-by-file progress through a multi-file S-21 import. Sent by
/// <see cref="IDirectoryImportService.ImportAllAsync"/>'s callback so long imports
/// stay visibly alive instead of appearing to hang. <see cref="Phase"/> distinguishes
/// OCR (which dominates batch wall-clock) from the cheap data-processing tail.
/// </summary>
public sealed record ImportProgress(
    int Processed,
    int Total,
    string? CurrentFile,
    ImportPhase Phase);
