// Stand-in for Android.OS.Looper: the main thread's queue, which the host and the tests pump.
using System;
using System.Collections.Generic;

namespace Android.OS
{
	public class Looper
	{
		static readonly Looper _main = new Looper ();
		readonly Queue<Action> _queue = new Queue<Action> ();

		public static Looper MainLooper { get { return _main; } }

		internal void Enqueue (Action action)
		{
			lock (_queue) {
				_queue.Enqueue (action);
			}
		}

		/// <summary>Runs the queued actions, and those they queue, until the queue is empty.</summary>
		public void RunUntilIdle ()
		{
			while (true) {
				Action next;
				lock (_queue) {
					if (_queue.Count == 0)
						return;
					next = _queue.Dequeue ();
				}
				next ();
			}
		}
	}
}
