/*
 * Queue of document ids for processing, with recovery, cancellation of the current or a given
 * document, a state snapshot and disposable progress subscriptions.
 */
namespace CongregationDirectoryManager.Core.Features.Documents.Domain;

public interface IDocumentProcessingQueue
{
    void Enqueue(int documentId);

    void EnqueueMany(IEnumerable<int> ids);

    Task RecoverAsync(CancellationToken ct);

    void CancelCurrent();

    void CancelDocument(int documentId);

    ProcessingSnapshot Snapshot { get; }

    IDisposable Subscribe(IProgress<ProcessingEvent> progress);
}
