using Nito.AsyncEx;

namespace Tachyon.Services;

public static class AsyncProducerConsumerQueueExtensions
{
    // `Enqueue` only errors once the queue is already completed; that is reported as false instead of propagated.
    public static bool TryEnqueue<T>(this AsyncProducerConsumerQueue<T> queue, T item)
    {
        ArgumentNullException.ThrowIfNull(queue);
        try
        {
            // Enqueue blocks while a bounded queue is full, so true can come only after waiting.
            queue.Enqueue(item);
            return true;
        }
        catch (InvalidOperationException) // already completed by the time this ran
        {
            return false;
        }
    }
}
