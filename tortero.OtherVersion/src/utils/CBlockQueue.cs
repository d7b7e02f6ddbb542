/*
 * Bounded producer-consumer queue guarded by a monitor on the inner Queue. Enqueue blocks while it
 * is full, and TryDequeue blocks while it is empty. Close wakes all waiters, so consumers get
 * false once the remaining items are drained.
 */
using System.Collections.Generic;
using System.Threading;

namespace IxneRix.utils
{
  public class CBlockQueue<T>
  {
    private readonly int maxSize;
    private readonly Queue<T> queue = new Queue<T>();
    private bool closing;

    public CBlockQueue(int maxSize) => this.maxSize = maxSize;

    public void Enqueue(T item)
    {
      lock (this.queue)
      {
        // This is a loop because PulseAll wakes every waiter and another producer may fill the
        // queue first. It also means a full queue still blocks producers after Close.
        while (this.queue.Count >= this.maxSize)
          Monitor.Wait((object) this.queue);
        this.queue.Enqueue(item);
        // Consumers can only be waiting when the queue was empty, so it pulses only on the move
        // from zero to one item.
        if (this.queue.Count != 1)
          return;
        Monitor.PulseAll((object) this.queue);
      }
    }

    public bool TryDequeue(out T value)
    {
      lock (this.queue)
      {
        while (this.queue.Count == 0)
        {
          if (this.closing)
          {
            value = default (T);
            return false;
          }
          Monitor.Wait((object) this.queue);
        }
        value = this.queue.Dequeue();
        // Producers can only be waiting when the queue was full, so it pulses only on leaving the
        // full state.
        if (this.queue.Count == this.maxSize - 1)
          Monitor.PulseAll((object) this.queue);
        return true;
      }
    }

    public int Count()
    {
      lock (this.queue)
        return this.queue.Count;
    }

    public void Close()
    {
      lock (this.queue)
      {
        this.closing = true;
        Monitor.PulseAll((object) this.queue);
      }
    }
  }
}
