using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Modeling.Languages.Tools
{
    /// <summary>
    /// Runs calls on the thread that made it: at once from that thread, queued from any other
    /// until RunPendingCalls runs them there.
    /// </summary>
    class Dispatcher
    {
        readonly int threadId;
        readonly Queue<Func<int>> pendingCalls = new Queue<Func<int>>();

        public Dispatcher()
        {
            this.threadId = Thread.CurrentThread.ManagedThreadId;
        }

        public void Invoke(Func<int> call)
        {
            if (Thread.CurrentThread.ManagedThreadId == this.threadId)
            {
                call();
                return;
            }
            lock (this.pendingCalls)
                this.pendingCalls.Enqueue(call);
        }

        public void RunPendingCalls()
        {
            while (true)
            {
                Func<int> call;
                lock (this.pendingCalls)
                {
                    if (this.pendingCalls.Count == 0)
                        return;
                    call = this.pendingCalls.Dequeue();
                }
                call();
            }
        }
    }
}
