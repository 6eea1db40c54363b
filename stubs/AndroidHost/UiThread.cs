// Stand-in for the phone and the person holding it: the phone's main looper. One queue of UI work,
// run on whichever thread pumps it (the host's), as Android's single UI thread runs its messages.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Threading;

namespace AndroidHost
{
    /// <summary>
    /// A single-threaded SynchronizationContext: Post queues work, PumpUntilIdle runs it. The app is
    /// idle when nothing is queued, no async void method (OperationStarted/Completed) and no HTTP
    /// request is running, and nothing has been posted for a short quiet spell (the moment between a
    /// response and its continuation reaching the queue).
    /// </summary>
    public sealed class UiThread : SynchronizationContext, IDisposable
    {
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(20);
        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly AutoResetEvent posted = new AutoResetEvent(false);
        readonly Requests http;
        int operations;

        public UiThread()
        {
            http = new Requests(posted);
        }

        /// <summary>HttpClient's own events: RequestStart on the caller's thread as a request is sent, RequestStop when it ends.</summary>
        sealed class Requests : EventListener
        {
            readonly AutoResetEvent ended;
            public int Open;

            public Requests(AutoResetEvent ended) { this.ended = ended; }

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart") Interlocked.Increment(ref Open);
                else if (e.EventName == "RequestStop") { Interlocked.Decrement(ref Open); ended?.Set(); }
            }
        }

        /// <summary>Errors thrown by queued work (an app crash on a phone), for the host to report.</summary>
        public event Action<Exception> Crashed;

        public bool Busy => Volatile.Read(ref operations) > 0 || Volatile.Read(ref http.Open) > 0 || Count > 0;
        int Count { get { lock (queue) return queue.Count; } }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue) queue.Enqueue((d, state));
            posted.Set();
        }

        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() { Interlocked.Decrement(ref operations); posted.Set(); }

        /// <summary>Runs queued work on this thread, with this context current, until the app is idle or the limit passes; false on the limit.</summary>
        public bool PumpUntilIdle(TimeSpan limit)
        {
            var old = Current;
            SetSynchronizationContext(this);
            try
            {
                var clock = Stopwatch.StartNew();
                var lastWork = TimeSpan.Zero;
                while (clock.Elapsed < limit)
                {
                    (SendOrPostCallback d, object state) next = default;
                    bool any;
                    lock (queue) if (any = queue.Count > 0) next = queue.Dequeue();
                    if (any)
                    {
                        try { next.d(next.state); }
                        catch (Exception e) { Crashed?.Invoke(e); }
                        lastWork = clock.Elapsed;
                    }
                    else if (Busy) { lastWork = clock.Elapsed; posted.WaitOne(10); }
                    else if (clock.Elapsed - lastWork >= Quiet) return true;
                    else posted.WaitOne(Quiet);
                }
                return false;
            }
            finally { SetSynchronizationContext(old); }
        }

        /// <summary>Stops counting requests; the wake-up event stays, as work may still complete after this.</summary>
        public void Dispose() => http.Dispose();
    }
}
