using System;
using System.Diagnostics;
using System.Threading;
using Android.OS;
using Ixsavik.Threading;
using Xunit;

namespace App.Tests
{
	[Collection ("Singletons")]
	public class MainThreadHelperTests
	{
		[Fact]
		public void TimedInvokeRunsOnTheMainThreadAfterItsDelay ()
		{
			// Timer callbacks need a pool thread at once, also while other tests hold some.
			ThreadPool.GetMinThreads (out var workers, out var io);
			ThreadPool.SetMinThreads (Math.Max (workers, 16), io);
			MainThreadHelper.Dispatcher.Owner = new Handler (Looper.MainLooper);
			var ran = false;
			MainThreadHelper.Dispatcher.TimedInvoke (0, () => ran = true);
			Assert.False (ran);
			Looper.MainLooper.RunUntilIdle ();
			Assert.True (ran);

			Assert.InRange (Run (100), 95, 5000);
			// A negative delay waits its absolute value twice.
			Assert.InRange (Run (-100), 195, 5000);
		}

		/// <summary>Pumps the main queue on this thread until the action has run; returns when it ran, in ms.</summary>
		static long Run (long delay)
		{
			var watch = Stopwatch.StartNew ();
			long at = -1;
			int thread = -1;
			MainThreadHelper.Dispatcher.TimedInvoke (delay, () => {
				at = watch.ElapsedMilliseconds;
				thread = Environment.CurrentManagedThreadId;
			});
			while (at < 0 && watch.ElapsedMilliseconds < 5000) {
				Looper.MainLooper.RunUntilIdle ();
				Thread.Sleep (5);
			}
			Assert.Equal (Environment.CurrentManagedThreadId, thread);
			return at;
		}
	}
}
