/*
 * Lists rankings in a list that cannot be selected. The top ranks come first. When the second list
 * has entries, they follow after a header row. Each rank row shows position, display name and
 * score, with text direction following the app's RTL setting and the current user's row
 * highlighted. Every position reports its own view type, so a recycled view only returns to the
 * position that made it.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using App.Core;
using App.Core.ViewModel;
using App.Views;
using Android.App;
using Android.Runtime;
using App.Core.Styles;

namespace App.Adapters
{
    class RanksAdapter : BaseAdapter
    {
        readonly Activity _context;
        readonly List<RankViewModel> _ranks;
        readonly List<RankViewModel> _topRanks;
        private BaseStyles _styles;

        public RanksAdapter(Activity context, List<RankViewModel> topRanks, List<RankViewModel> ranks, BaseStyles styles)
        {
            _context = context;
            _styles = styles;
            _ranks = ranks;
            _topRanks = topRanks;
        }


        /// <summary>
        /// True only when the second list exists and is not empty. Both Count and GetView use this
        /// test, so the header row and the rows after it appear or disappear together.
        /// </summary>
        public bool HasHeader 
        {
            get
            {
                return _ranks != null && _ranks.Count != 0;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (position < 0)
                return null;

            RankViewModel rank = null;
            int index = 0;

            // With 3 top ranks and 5 ranks, positions 0–2 are top ranks and position 3 is the
            // header. Positions 4–8 are ranks at indices 0–4, and Count is 9.
            if (position < _topRanks.Count)
            {
                index = position;
                rank = _topRanks.ElementAt(index);
            }
            else if (HasHeader)
            {
                if (position == _topRanks.Count)
                {
                    var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.RankingsHeaderView, parent, false);
                    // The same drawable instance, coloured with ColorText, becomes the background
                    // of all three header placeholders.
                    var circleDrawable = (GradientDrawable)_context.Resources.GetDrawable(Resource.Drawable.round);
                    circleDrawable.SetColor(_styles.ColorText.GetValue().ToArgb());
                    view.FindViewById<View>(Resource.Id.RankingViewHeader_rankPosition).SetBackgroundDrawable(circleDrawable);
                    view.FindViewById<View>(Resource.Id.RankingViewHeader_profileName).SetBackgroundDrawable(circleDrawable);
                    view.FindViewById<View>(Resource.Id.RankingViewHeader_profileScore).SetBackgroundDrawable(circleDrawable);
                    view.SetBackgroundColor(_styles.ColorBackgroundLine.GetValue());
                    return view;
                }
                else
                {
                    // Subtracting the top-rank count and one for the header turns the row position
                    // into an index in the second list. For example, position 4 with 3 top ranks
                    // gives index 0.
                    index = position - _topRanks.Count - 1;
                    rank = _ranks.ElementAt(index);
                }
            }

            // rank stays null when the position is past the top ranks and there is no header, and
            // then no view is returned.
            if (rank == null)
                return null;

            var itemView = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.RankingView, parent, false);

            var rankTextView = itemView.FindViewById<BaseTextView>(Resource.Id.RankingView_rankPosition);
            var nameTextView = itemView.FindViewById<BaseTextView>(Resource.Id.RankingView_profileName);
            var scoreTextView = itemView.FindViewById<BaseTextView>(Resource.Id.RankingView_profileScore);

            rankTextView.Text = rank.Model.Position.ToString();
            nameTextView.Text = rank.Model.User.Displayname;
            scoreTextView.Text = rank.Model.Score.ToString();

            var textColor = rank.IsCurrentUser ? _styles.ColorTextOverDark.GetValue() : _styles.ColorText.GetValue();
            rankTextView.SetTextColor(textColor);
            nameTextView.SetTextColor(textColor);
            scoreTextView.SetTextColor(textColor);

            var textDirection = LocalizationHelper.IsRTL() ? TextDirection.Rtl : TextDirection.Ltr;
            rankTextView.TextDirection = textDirection;
            nameTextView.TextDirection = textDirection;
            scoreTextView.TextDirection = textDirection;

            Android.Graphics.Color itemColor;
            // The current user's row always takes the line colour. Other rows alternate by index
            // within their own list, so the stripes restart at index 0 after the header.
            if (rank.IsCurrentUser)
            {
                itemColor = _styles.ColorBackgroundLine.GetValue();
            }
            else if (index % 2 == 0)
            {
                itemColor = _styles.ColorBackground.GetValue();
            }
            else
            {
                itemColor = _styles.ColorBackgroundLayer.GetValue();
            }

            itemView.SetBackgroundColor(itemColor);

            return itemView;
        }

        public override int Count 
        {
            get
            {
                // A null list on either side gives an empty list. Without a header, only the top
                // ranks are counted.
                if (_ranks == null || _topRanks == null)
                    return 0;
                else if (!HasHeader)
                    return _topRanks.Count;

                else
                return _ranks.Count + _topRanks.Count + 1;
            }
        }

        public override bool AreAllItemsEnabled()
        {
            return false;
        }

        /// <summary>
        /// Every row is disabled, so no row reacts to selection or clicks.
        /// </summary>
        public override bool IsEnabled(int position)
        {
            return false;
        }

        public override Java.Lang.Object GetItem(int position) { return position; }
        /// <summary>
        /// One type per row, so a recycled view only comes back to its own row and a header view
        /// never reaches a rank row or the reverse.
        /// </summary>
        public override int GetItemViewType(int position) { return position; }
        /// <summary>
        /// GetItemViewType returns the position itself, so this count must exceed the highest
        /// position. When both lists have entries it equals Count. When the second list is empty it
        /// is one larger than Count. When either list is null it is 1.
        /// </summary>
        public override int ViewTypeCount
        {
            get
            {
                if (_ranks == null || _topRanks == null)
                    return 1;
               else if (_ranks.Count == 0)
                    return _topRanks.Count + 1;

                return _topRanks.Count + _ranks.Count + 1;
            }
        }
        public override long GetItemId(int position) { return position; }
    }
}
