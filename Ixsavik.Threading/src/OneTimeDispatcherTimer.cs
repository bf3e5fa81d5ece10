/*
 * Runs an action once after a delay by passing it to MainThreadHelper.Dispatcher from a
 * thread-pool timer callback; the constructor, Cancel and the callback share m_timer and m_action
 * under m_mutex, so whichever of Cancel or the callback takes the lock first clears both and the
 * other does nothing.
 */
using System;
using System.Threading;

namespace Ixsavik.Threading
{
    public class OneTimeDispatcherTimer
    {
        private object m_mutex = new object();
        private Action m_action;
        private Timer m_timer;

        public OneTimeDispatcherTimer(long millisec, Action action)
        {
            // With a null action no timer is created, so Cancel finds nothing to stop.
            if (action != null)
            {
                m_action = action;
                TimerCallback callback = new TimerCallback(TimerCallback);
                // A period of -1 makes the timer fire once and never repeat. The lock holds back a
                // callback that fires before the timer is stored.
                lock (m_mutex)
                {
                    m_timer = new Timer(callback, null, millisec, -1);
                }
            }
        }

        public void Cancel()
        {
            lock (m_mutex)
            {
                if (m_timer != null)
                {
                    m_timer.Dispose();
                    m_timer = null;
                    m_action = null;
                }
            }
        }

        private void TimerCallback(object state)
        {
            lock (m_mutex)
            {
                // A null timer here means Cancel already ran or the action was already posted, so
                // a late callback posts nothing.
                if (m_timer != null)
                {
                    if (m_action != null)
                    {
                        MainThreadHelper.Dispatcher.BeginInvoke(m_action);
                        m_timer.Dispose();
                        m_timer = null;
                        m_action = null;
                    }
                }
            }
        }
    }
}
