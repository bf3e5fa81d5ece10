/*
 * Feeds a RecyclerView of quiz levels drawn as numbered buttons. Each holder is created with the
 * styles, the item count at that moment and the adapter's OnClick. A tap therefore raises
 * ItemClick with the holder's current adapter position. Binding writes the level number, the
 * answer ratio and a colour scheme chosen by whether the level is closed. It also gives the first
 * and last items wider outer margins. Assigning Levels, which the constructor also does, tells the
 * RecyclerView that the whole data set changed.
 */
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System.Linq;
using App.Core;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Views;
using System;
using Android.Support.V4.Content;
using Android.Graphics.Drawables;

namespace App.Adapters
{
    class LevelsAdapter : RecyclerView.Adapter
    {
        private List<QuizViewModel> _levels;

        public List<QuizViewModel> Levels
        {
            // The getter creates an empty list when the field is null, so readers never get null
            // even after null was assigned.
            get
            {
                if (_levels == null)
                    _levels = new List<QuizViewModel>();

                return _levels;
            }
            set
            {
                _levels = value;
                // Every assignment triggers a full rebind, because no finer change notification is
                // sent.
                NotifyDataSetChanged();
            }
        }

        private BaseStyles _styles;

        public LevelsAdapter(List<QuizViewModel> levels, BaseStyles styles) : base()
        {
            Levels = levels;
            _styles = styles;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // ItemCount is copied into each holder when the holder is created. The last-item
            // margin check compares against that copied count, not the count at bind time.
            return new LevelItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.LevelView, parent, false), _styles, ItemCount, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // ElementAt on a List uses the indexer, so this is a direct lookup by position.
            var item = Levels.ElementAt(position);
            ((LevelItemViewHolder)holder).setupContent(item, position);
        }

        public override int ItemCount
        {
            get
            {
                if (Levels != null)
                {
                    return Levels.Count;
                }
                return 0;
            }
        }

        public override long GetItemId(int position) { return position; }
        public event EventHandler<int> ItemClick;

        /// <summary>
        /// Called by a holder's click handler. Nothing happens when no one has subscribed to
        /// ItemClick.
        /// </summary>
        public void OnClick(int position)
        {
            if (ItemClick != null)
            {
                ItemClick(this, position);
            }
        }

        class LevelItemViewHolder : RecyclerView.ViewHolder
        {
            BaseStyles _styles;
            int _itemsCount;
            /// <summary>
            /// These values go straight into the margin fields of the layout params, so they are
            /// raw pixels, not dp.
            /// </summary>
            private const int _horizontalMargin = 15;
            private const int _edgeHorizontalMargin = 30;

            public View view { get; set; }
            public TextView titleTextView { get; set; }
            public TextView answersCountTextView { get; set; }
            public LinearLayout background { get; set; }

            public LevelItemViewHolder(View itemView, BaseStyles styles, int itemsCount, Action<int> listener) : base(itemView)
            {
                view = itemView;
                titleTextView = view.FindViewById<BaseTextView>(Resource.Id.LevelItemView_title);
                answersCountTextView = view.FindViewById<BaseTextView>(Resource.Id.LevelItemView_answersCount);
                background = view.FindViewById<LinearLayout>(Resource.Id.LevelItemView_background);

                // AdapterPosition is read when the click happens. The reported position therefore
                // follows the holder's current binding, not the position it had when it was
                // created.
                itemView.Click += (sender, e) => listener(base.AdapterPosition);
                _styles = styles;
                _itemsCount = itemsCount;
            }

            public void setupContent(QuizViewModel viewModel, int position)
            {
                // Positions are zero-based, so position 0 shows "1".
                titleTextView.Text = (position + 1).ToString();
                answersCountTextView.Text = viewModel.CurrentAnswerRatio;
                view.SetBackgroundColor(_styles.ColorBackgroundLayer.GetValue());

                // Drawables from one resource share their state, so the drawable is mutated before
                // recoloring, or one item's layer colour would change the others.
                var drawable = (LayerDrawable)ContextCompat.GetDrawable(view.Context, Resource.Drawable.button_level).Mutate();
                var shapeDrawable = (GradientDrawable)drawable.FindDrawableByLayerId(Resource.Id.LevelItemView_background);
                background.Background = drawable;

                // Every status except CLOSED gets the button colour with text for dark
                // backgrounds. CLOSED levels get the overlay colour with text for light
                // backgrounds.
                if (viewModel.Status != QuizStatus.CLOSED)
                {
                    shapeDrawable.SetColor(_styles.ColorButtonBackground.GetValue().ToArgb());
                    titleTextView.SetTextColor(_styles.ColorTextOverDark.GetValue());
                    answersCountTextView.SetTextColor(_styles.ColorTextOverDark.GetValue());
                }
                else
                {
                    shapeDrawable.SetColor(_styles.ColorBackgroundOverlay.GetValue().ToArgb());
                    titleTextView.SetTextColor(_styles.ColorTextOverLight.GetValue());
                    answersCountTextView.SetTextColor(_styles.ColorTextOverLight.GetValue());
                }

                // Both margins are reset on every bind because holders are recycled. Without the
                // reset, a holder first used for the edge item would keep its 30 px margin in the
                // middle of the row. With 5 items, position 0 gets start 30 and end 0, and
                // position 4 gets start 15 and end 30. A single item gets 30 on both sides.
                var layoutParams = (ViewGroup.MarginLayoutParams)view.LayoutParameters;
                layoutParams.MarginStart = _horizontalMargin;
                layoutParams.MarginEnd = 0;
                if (position == 0)
                {
                    layoutParams.MarginStart = _edgeHorizontalMargin;
                }
                if (position + 1 == _itemsCount)
                {
                    layoutParams.MarginEnd = _edgeHorizontalMargin;
                }

                // Changing the margins alone does not relayout the view, so a new layout pass is
                // requested.
                view.RequestLayout();
            }
        }
    }
}
