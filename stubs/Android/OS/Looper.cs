// Stand-in for Android.OS.Looper: the main thread's queue, which the host and the tests pump.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
	public class Looper
	{
		static readonly Looper _main = new Looper ();
		readonly Queue<Action> _queue = new Queue<Action> ();

		public static Looper MainLooper { get { return _main; } }

		public Thread Thread { get; private set; }

		internal void Enqueue (Action action)
		{
			lock (_queue) {
				_queue.Enqueue (action);
				Monitor.PulseAll (_queue);
			}
		}

		/// <summary>Runs the queued actions, and those they queue, until the queue is empty.</summary>
		public void RunUntilIdle ()
		{
			RunUntilIdle (0);
		}

		// As RunUntilIdle, but returns only once nothing has been queued for quietMilliseconds (for work that other threads post back, e.g. after a web call or a timer).
		public void RunUntilIdle (int quietMilliseconds)
		{
			Thread = Thread.CurrentThread;
			var previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext (new LooperSynchronizationContext (this));
			try {
				while (true) {
					Action next;
					lock (_queue) {
						if (_queue.Count == 0 && (quietMilliseconds <= 0 || !Monitor.Wait (_queue, quietMilliseconds)))
							return;
						if (_queue.Count == 0)
							continue;
						next = _queue.Dequeue ();
					}
					next ();
				}
			} finally {
				SynchronizationContext.SetSynchronizationContext (previous);
			}
		}

		class LooperSynchronizationContext : SynchronizationContext
		{
			readonly Looper _looper;

			public LooperSynchronizationContext (Looper looper) { _looper = looper; }

			public override void Post (SendOrPostCallback d, object state) { _looper.Enqueue (() => d (state)); }
			public override SynchronizationContext CreateCopy () { return this; }
		}
	}
}
