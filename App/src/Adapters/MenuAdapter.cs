/*
 * Supplies rows for a side menu from a string array. Positions 3 and 4 each use their own layout,
 * and every other position shares a third layout. Position 3 is stretched to fill the visible
 * window below four fixed-height items. It shows the current user's name or a sign-in label. The
 * adapter keeps that row's text view and rewrites it whenever the static User.UserChanged event
 * fires. The subscription made in the constructor is removed in Dispose.
 */
using System;
using Android.App;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using Android.Util;
using App.Core;
using App.Core.Model;
using App.Views;

namespace App.Adapters
{
    class MenuAdapter : BaseAdapter
    {
        readonly Activity _context;
        readonly string[] _items;

        /// <summary>
        /// Holds the profile text view from the most recent bind of position 3. It stays null until
        /// then, so a user change before that first bind updates nothing.
        /// </summary>
        private BaseTextView _profileTextView;

        public MenuAdapter(Activity context, string[] items)
        {
            _context = context;
            _items = items;

            // Subscribes to a static event, so the adapter stays referenced until Dispose
            // unsubscribes it.
            User.UserChanged += User_UserChanged;
        }

        protected override void Dispose(bool disposing)
        {
            User.UserChanged -= User_UserChanged;
            base.Dispose(disposing);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (position < 0)
            {
                return null;
            }

            // Picks a layout by position; GetItemViewType gives each layout its own type, so a
            // recycled convertView always comes from the same layout.
            var currentView = 
                (position == 4) ? // Logout item
                convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.MenuItemView, parent, false) :
                (position == 3) ? // Login item
                convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.MenuLoginItemView, parent, false) :
                convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.RankingMenuItemView, parent, false);

            if (position == 4)
            {
                // Positions 4 and the default branch write the array entry directly. Position 3
                // ignores its array entry and shows profile text instead.
                currentView.FindViewById<BaseTextView>(Resource.Id.MenuItemView_name).Text = _items[position];

            }
            else if (position == 3)
            {
                // The item height is the visible frame minus four rows of 60 dp plus 3 dp margin.
                // At density 3 with an 1800 px frame, the margin is 9 px, the row is 180 px and
                // the item is 1800 - 4 × 189 = 1044 px.
                var visibleFrame = new Rect();
                _context.Window.DecorView.GetWindowVisibleDisplayFrame(visibleFrame);

                var marginHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 3, _context.Resources.DisplayMetrics);
                var minMenuItemHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 60, _context.Resources.DisplayMetrics); // 60 is the height of the last Logout item
                var totalItemHeight = visibleFrame.Height() - 4 * (minMenuItemHeight + marginHeight); // 4 is the number of first menu items

                currentView.LayoutParameters.Height = totalItemHeight;

                var profileTextView = currentView.FindViewById<BaseTextView>(Resource.Id.MenuItemView_name);
                var layout = (LinearLayout.LayoutParams)profileTextView.LayoutParameters;
                // The top margin of 1044 - 180 = 864 px in that example pushes the label down to
                // the bottom 60 dp of the stretched item.
                layout.TopMargin = totalItemHeight - minMenuItemHeight;
                profileTextView.LayoutParameters = layout;
                _profileTextView = profileTextView;

                UpdateProfileItem();
            }
            else
            {
                currentView.FindViewById<BaseTextView>(Resource.Id.MenuItemView_name).Text = _items[position];
            }

            return currentView;
        }

        private void User_UserChanged(object sender, User e)
        {
            UpdateProfileItem();
        }

        void UpdateProfileItem()
        {
            if (_profileTextView == null)
            {
                return;
            }

            // The username is shown only for a valid member. With no user, or with a user who is
            // not a valid member, the localized sign-in text is shown.
            if (User.CurrentUser != null && User.CurrentUser.IsValidMember)
            {
                _profileTextView.Text = User.CurrentUser.Username;
            }
            else
            {
                _profileTextView.Text = "LoginButtonSignin".Localize();
            }
        }

        public override int Count
        {
            get 
            {
                // A null array yields an empty menu rather than an exception.
                if (_items == null)
                {
                    return 0;
                }
                else
                {
                    return _items.Length;
                }
            }
        }

        public override Java.Lang.Object GetItem(int position) { return position; }
        public override long GetItemId(int position) { return position; }
        /// <summary>
        /// Maps position 4 to type 0, position 3 to type 1 and every other position to type 2.
        /// ViewTypeCount must stay at 3 to cover these three values.
        /// </summary>
        public override int GetItemViewType(int position) { return (position == 4) ? 0 : (position == 3) ? 1 : 2; }
        public override int ViewTypeCount { get { return 3; } }
    }
}
