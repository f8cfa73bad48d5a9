namespace CongregationDirectoryManager.Core.Features.Documents.Application;

using System.Collections.Concurrent;
using System.Threading.Channels;
using CongregationDirectoryManager.Core.Features.Documents.Domain;

/// <summary>Local-only, fire-and-forget background pipeline: an unbounded
/// document-id channel feeding a single consumer. OCR is CPU-bound and single
/// file, so one consumer is correct. Disposable (hosted, single-instance).</summary>
public sealed partial class DocumentProcessingQueue : IDocumentProcessingQueue, IAsyncDisposable, IDisposable
{
    /// <summary>Synchronous progress sink: runs the handler inline on the
    /// reporting thread (unlike Progress&lt;T&gt;, which posts to the captured
    /// context), so Idle after a batch is observed deterministically.</summary>
    private sealed class SynchronousProgress(Action<ProcessingEvent> handler) : IProgress<ProcessingEvent>
    {
        public void Report(ProcessingEvent value) => handler(value);
    }

    /// <summary>Removes its subscriber from the queue once; later disposals do nothing.</summary>
    private sealed class Subscription(DocumentProcessingQueue queue, IProgress<ProcessingEvent> progress) : IDisposable
    {
        private int _disposed;

        public void Dispose()
        {
            // The atomic swap lets only the first of several concurrent or repeated disposals
            // unsubscribe.
            if (Interlocked.Exchange(ref _disposed, 1) == 0)
            {
                queue.Unsubscribe(progress);
            }
        }
    }

    /// <summary>
    /// Snapshot used when nothing is running: no document, and zero unit, total and queued counts.
    /// </summary>
    private static readonly ProcessingSnapshot Idle = new(null, null, 0, 0, 0);

    private readonly Channel<int> _channel =
        Channel.CreateUnbounded<int>(new UnboundedChannelOptions { SingleReader = true, SingleWriter = false });

    private readonly IDocumentProcessor _processor;
    private readonly IDocumentService _documents;
    private readonly List<IProgress<ProcessingEvent>> _subscribers = [];
    private readonly IProgress<ProcessingEvent> _fanOut;
    private readonly CancellationTokenSource _lifetime = new();
    private readonly Lock _gate = new();
    private readonly HashSet<int> _queued = [];
    private CancellationTokenSource? _currentItemCts;
    private int? _currentId;
    private Task? _consumerTask;
    private bool _started;
    private bool _disposed;
    private ProcessingSnapshot _snapshot = Idle;

    public DocumentProcessingQueue(IDocumentProcessor processor, IDocumentService documents)
    {
        ArgumentNullException.ThrowIfNull(processor);
        ArgumentNullException.ThrowIfNull(documents);
        _processor = processor;
        _documents = documents;
        _fanOut = new SynchronousProgress(HandleProcessorEvent);
    }

    public ProcessingSnapshot Snapshot
    {
        get { lock (_gate) { return _snapshot; } }
    }

    public void Enqueue(int documentId)
    {
        lock (_gate)
        {
            // _queued holds ids that are pending or in flight, so a duplicate id is dropped. After
            // disposal nothing is written.
            if (_disposed || !_queued.Add(documentId)) return;   // dedupe pending/in-flight
            // The unbounded channel accepts every write until it is completed. Writing under _gate
            // keeps _queued and the channel in step.
            _channel.Writer.TryWrite(documentId);
        }
    }

    public void EnqueueMany(IEnumerable<int> ids)
    {
        ArgumentNullException.ThrowIfNull(ids);
        foreach (int id in ids) Enqueue(id);
    }

    public Task RecoverAsync(CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        // Reset must run before listing, so items left Running by an interrupted run are picked up
        // as pending.
        _documents.ResetRunningToPending();          // crash recovery
        EnqueueMany(_documents.ListPendingIds());
        Start();
        return Task.CompletedTask;
    }

    public void Start()
    {
        lock (_gate)
        {
            // Start can be called more than once; only the first call launches the consumer, and
            // never after disposal.
            if (_started || _disposed) return;
            _started = true;
            // Task.Run: the consumer must not inherit the caller's (UI) context.
            _consumerTask = Task.Run(() => ConsumeAsync(_lifetime.Token));
        }
    }

    public void CancelCurrent()
    {
        lock (_gate)
        {
            _currentItemCts?.Cancel();
        }
    }

    public void CancelDocument(int documentId)
    {
        lock (_gate)
        {
            if (_currentId == documentId)
            {
                _currentItemCts?.Cancel();           // abort the in-flight item
            }
            else
            {
                // Once removed, the id can be enqueued again, which writes a second channel entry
                // for it.
                _queued.Remove(documentId);          // neuter its channel entry only
            }
        }
    }

    public IDisposable Subscribe(IProgress<ProcessingEvent> progress)
    {
        ArgumentNullException.ThrowIfNull(progress);
        lock (_gate)
        {
            _subscribers.Add(progress);
        }

        return new Subscription(this, progress);
    }

    private void HandleProcessorEvent(ProcessingEvent evt)
    {
        int queuedCount;
        lock (_gate)
        {
            // The count is read under the same lock that sets the snapshot, so the event and the
            // snapshot agree.
            queuedCount = WaitingCount();
            // Other event kinds leave the last snapshot in place; only RaiseIdle resets it.
            if (evt.Kind is ProcessingEventKind.Started or ProcessingEventKind.Progress)
            {
                _snapshot = new ProcessingSnapshot(
                    evt.DocumentId, evt.Title, evt.Unit, evt.UnitTotal, queuedCount);
            }
        }

        // Subscribers run outside _gate, so a slow handler does not block Enqueue, Cancel or
        // Snapshot.
        Notify(evt with { QueuedCount = queuedCount });
    }

    private void RaiseIdle()
    {
        lock (_gate)
        {
            _snapshot = Idle;
        }

        Notify(new ProcessingEvent(ProcessingEventKind.Idle, 0, string.Empty, 0, 0, 0, null));
    }

    private void Notify(ProcessingEvent evt)
    {
        IProgress<ProcessingEvent>[] subscribers;
        lock (_gate)
        {
            // Working on a copy lets a handler subscribe or unsubscribe during Report without
            // changing the list being iterated.
            subscribers = _subscribers.ToArray();
        }

        foreach (IProgress<ProcessingEvent> subscriber in subscribers)
        {
            try { subscriber.Report(evt); }
            catch { /* a failing subscriber must never kill the pipeline */ }
        }
    }

    private void Unsubscribe(IProgress<ProcessingEvent> progress)
    {
        lock (_gate)
        {
            // List.Remove drops one occurrence, so an instance subscribed twice needs both
            // subscriptions disposed.
            _subscribers.Remove(progress);
        }
    }

    /// <summary>Ids queued and not yet started; the one in flight is not counted. Call under _gate.</summary>
    private int WaitingCount() => _queued.Count - (_currentId is { } id && _queued.Contains(id) ? 1 : 0);

    /// <summary>
    /// The single consumer: takes ids in order, skips those cancelled while waiting, runs each under
    /// its own token linked to the lifetime, and raises Idle when nothing is left.
    /// </summary>
    private async Task ConsumeAsync(CancellationToken lifetime)
    {
        try
        {
            await foreach (int id in _channel.Reader.ReadAllAsync(lifetime))
            {
                CancellationTokenSource itemCts;
                lock (_gate)
                {
                    if (!_queued.Contains(id)) continue;
                    _currentId = id;
                    itemCts = _currentItemCts = CancellationTokenSource.CreateLinkedTokenSource(lifetime);
                }

                try
                {
                    await _processor.ProcessAsync(id, _fanOut, itemCts.Token).ConfigureAwait(false);
                }
                catch (Exception) when (!lifetime.IsCancellationRequested)
                {
                    // The processor stores its own failures; anything else must not stop the queue.
                }
                finally
                {
                    lock (_gate)
                    {
                        _queued.Remove(id);
                        _currentId = null;
                        _currentItemCts = null;
                    }
                    itemCts.Dispose();
                }

                bool idle;
                lock (_gate) { idle = _queued.Count == 0; }
                if (idle) RaiseIdle();
            }
        }
        catch (OperationCanceledException) when (lifetime.IsCancellationRequested)
        {
        }
    }

    public async ValueTask DisposeAsync()
    {
        Shutdown();
        if (_consumerTask is { } consumer)
        {
            try { await consumer.WaitAsync(TimeSpan.FromSeconds(5)).ConfigureAwait(false); }
            catch { /* consumer cancellation/faults must not escape teardown */ }
        }
        _lifetime.Dispose();
    }

    // Block-and-join shutdown; Application-layer teardown awaits, see
    // DisposeAsync. Complete the channel, cancel the lifetime token (aborts the
    // in-flight item and the consumer), let the consumer drain and exit, then
    // dispose the CT source (owner responsibility).
    public void Dispose()
    {
        Shutdown();
        // The wait is capped at 5 seconds. After that the token source is disposed whether or not
        // the consumer has exited.
        try { _consumerTask?.Wait(TimeSpan.FromSeconds(5)); }
        catch { /* consumer cancellation/faults must not escape teardown */ }
        _lifetime.Dispose();
    }

    private void Shutdown()
    {
        lock (_gate)
        {
            // A second shutdown is a no-op, so Dispose and DisposeAsync can both run.
            if (_disposed) return;
            _disposed = true;
        }

        _channel.Writer.TryComplete();
        _lifetime.Cancel();
    }
}
