/*
 * Event data holding a drawer view, its slide offset and a new state value.
 */
using System;
using Android.Views;

namespace App.Helpers
{
    public class ActionBarDrawerEventArgs : EventArgs
    {
        public View DrawerView
        {
            get;
            set;
        }

        public float SlideOffset
        {
            get;
            set;
        }

        public int NewState
        {
            get;
            set;
        }
    }
}
