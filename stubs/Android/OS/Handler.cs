// Stand-in for Android.OS.Handler: posts actions to its looper's queue.
using System;

namespace Android.OS
{
	public class Handler
	{
		readonly Looper _looper;

		public Handler (Looper looper)
		{
			_looper = looper;
		}

		public bool Post (Action action)
		{
			_looper.Enqueue (action);
			return true;
		}
	}
}
