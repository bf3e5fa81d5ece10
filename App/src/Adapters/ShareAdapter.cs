/*
 * Holds share targets, each pairing an Intent with the icon and label shown for it. ShareAdapter
 * turns a list of these into rows with that icon and label. The adapter only displays Icon and
 * Label and never reads Intent. GetItem and GetItemId return the position itself.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.App;

namespace App.Adapters
{
    public class ShareItem
    {
        public Intent Intent { get; set; }
        public Drawable Icon { get; set; }
        public string Label { get; set; }

        public ShareItem(Intent intent, Drawable icon, string label)
        {
            Intent = intent;
            Icon = icon;
            Label = label;
        }
    }

    public class ShareAdapter : BaseAdapter
    {
        List<ShareItem> _intents;
        Activity _context;

        public ShareAdapter(Activity context, List<ShareItem> intents)
        {
            _context = context;
            _intents = intents;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (position < 0)
            {
                return null;
            }

            // A recycled row is reused as it is, and both the icon and the label are overwritten
            // below.
            var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.ShareItemView, parent, false);

            if (view == null)
            {
                return null;
            }

            // Reads the entry at the row position, and that position must lie within the list.
            var share = _intents.ElementAt(position);
            view.FindViewById<ImageView>(Resource.Id.Share_icon).SetImageDrawable(share.Icon);
            view.FindViewById<TextView>(Resource.Id.Share_label).Text = share.Label;

            return view;
        }

        public override int Count
        {
            get
            {
                // A null list shows no rows.
                if (_intents == null)
                {
                    return 0;
                }
                return _intents.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position) { return position; }
        public override long GetItemId(int position) { return position; }
    }
}
