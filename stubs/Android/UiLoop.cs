// Stands in for Android's main looper: a single-threaded SynchronizationContext drained on the main thread.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace StandIn
{
    public sealed class UiLoop : SynchronizationContext
    {
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static readonly UiLoop Instance = new UiLoop();
        static int _mainThread;
        static int _operations;

        public static bool IsMainThread => Environment.CurrentManagedThreadId == _mainThread;

        /// <summary>
        /// Async void methods started on the loop and not yet finished.
        /// </summary>
        public static int Operations => _operations;

        public static int Pending => Queue.Count;

        /// <summary>
        /// Makes the calling thread the UI thread.
        /// </summary>
        public static void Install()
        {
            _mainThread = Environment.CurrentManagedThreadId;
            SetSynchronizationContext(Instance);
        }

        public static void Post(Action action) => Queue.Add(action);

        public static bool TryTake(out Action action, int milliseconds) => Queue.TryTake(out action, milliseconds);

        public override void Post(SendOrPostCallback d, object state) => Queue.Add(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Queue.Add(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public override SynchronizationContext CreateCopy() => this;
    }
}
