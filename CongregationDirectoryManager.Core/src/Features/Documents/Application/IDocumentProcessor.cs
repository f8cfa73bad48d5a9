/*
 * Processes one document by id, reporting events and honouring cancellation.
 */
using CongregationDirectoryManager.Core.Features.Documents.Domain;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

public interface IDocumentProcessor
{
    Task ProcessAsync(int id, IProgress<ProcessingEvent> progress, CancellationToken ct);
}
