/*
 * Scanner availability flag and an async page scan returning a nullable string.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IScannerService
{
    bool IsAvailable { get; }

    Task<string?> ScanPageAsync(CancellationToken cancellationToken);
}
