/*
 * Runs actions on the Android thread behind a shared Handler: callers set Owner on the single
 * Dispatcher instance, BeginInvoke posts at once, and TimedInvoke delays through
 * OneTimeDispatcherTimer, which posts back through BeginInvoke when it fires.
 */
using Android.OS;
using System;

namespace Ixsavik.Threading
{
    /// <summary>
    /// Execute a task on the main UI thread
    /// </summary>
    public class MainThreadHelper
    {
        private static MainThreadHelper _dispatcher;
        public Handler Owner { get; set; }

        public static MainThreadHelper Dispatcher
        {
            get
            {
                if (_dispatcher == null)
                {
                    _dispatcher = new MainThreadHelper();
                }
                return _dispatcher;
            }
        }

        public void BeginInvoke(Action action)
        {
            // Owner must be set before any call, delayed ones included, because a timer reaches
            // this method when it fires.
            if (Owner == null) throw new System.Exception("MainThreadHelper: Main Thread owner has never been set.");
            
            Owner.Post(action);
        }

        public void TimedInvoke(long millisec, Action action)
        {
            if (millisec == 0)
            {
                BeginInvoke(action);
            }
            else if (millisec > 0)
            {
                new OneTimeDispatcherTimer(millisec, action);
            }
            else
            {
                // A negative delay waits its magnitude twice: -500 starts a 500 ms timer whose
                // action starts another 500 ms timer, so the action runs after about 1000 ms.
                millisec = -millisec;
                TimedInvoke(millisec, () => { TimedInvoke(millisec, action);});
            }
        }
    }
}
