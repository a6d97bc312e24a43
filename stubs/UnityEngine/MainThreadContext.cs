// Stand-in for Unity's main-thread SynchronizationContext: await continuations run in the frame loop.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class MainThreadContext : SynchronizationContext
    {
        static readonly ConcurrentQueue<(SendOrPostCallback d, object state)> s_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        internal static readonly MainThreadContext Instance = new MainThreadContext();
        static int s_MainThread = -1;

        /// <summary>Makes the calling thread the frame thread and installs the context on it.</summary>
        internal static void Install()
        {
            s_MainThread = Environment.CurrentManagedThreadId;
            if (Current != Instance) SetSynchronizationContext(Instance);
        }

        public override void Post(SendOrPostCallback d, object state) => s_Queue.Enqueue((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == s_MainThread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Post(s => { try { d(s); } finally { done.Set(); } }, state);
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the continuations queued before this call; later ones wait for the next frame.</summary>
        internal static void RunPosted()
        {
            for (int n = s_Queue.Count; n > 0 && s_Queue.TryDequeue(out var item); n--)
            {
                try { item.d(item.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }


        // async void methods report their start and end here; while one awaits, frames keep to the wall clock.
        static int s_Operations;
        public override void OperationStarted() => Interlocked.Increment(ref s_Operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref s_Operations);
        internal static bool Awaiting => Volatile.Read(ref s_Operations) > 0;

        internal static void Clear() { while (s_Queue.TryDequeue(out _)) { } s_Operations = 0; }
    }
}
