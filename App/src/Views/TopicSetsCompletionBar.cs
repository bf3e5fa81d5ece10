/*
 * Draws a row of small bars for topic set progress. Completed sets get full bars, attempted sets
 * get half bars and sets not yet started get empty bars, limited to what fits the view's width. A
 * check mark appears when no sets are attempted or left unstarted. If InitCompletionView runs
 * before the view has a width, it stores the counts and registers the view as its own layout
 * listener. The next layout change removes the listener and posts a rebuild on the main thread
 * with the stored counts.
 */
using Android.OS;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace App.Views
{
    public class TopicSetsCompletionBar : RelativeLayout, Android.Views.View.IOnLayoutChangeListener
    {
        LinearLayout _completionBar;
        ImageView _checkMarkView;

        /// <summary>
        /// These three counts hold the last values passed in, so the deferred rebuild can replay
        /// them.
        /// </summary>
        int _setCompleted;
        int _setAttempted;
        int _setNotStarted;

        /// <summary>
        /// Bound to the main looper so the deferred rebuild runs on the UI thread after the current
        /// layout callback returns.
        /// </summary>
        Handler _handler = new Handler(Android.OS.Looper.MainLooper);

        public TopicSetsCompletionBar(Context context) : base(context)
        {
            Initialize();
        }

        public TopicSetsCompletionBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public TopicSetsCompletionBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            Inflate(Context, Resource.Layout.TopicSetCompletionBarView, this);
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            _completionBar = FindViewById<LinearLayout>(Resource.Id.topicSets_completionView); 
            _completionBar.SetBackgroundResource(Resource.Drawable.arc_background_shape);
            _checkMarkView = FindViewById<ImageView>(Resource.Id.topicSets_completionView_checkMark);

            // On API 21 and later the bar clips its children to the outline of its background
            // shape.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                _completionBar.ClipToOutline = true;
        }

        public void InitCompletionView(int setsCompleted, int setsAttempted, int setsNotStarted)
        {
            _setCompleted = setsCompleted;
            _setAttempted = setsAttempted;
            _setNotStarted = setsNotStarted;

            if (Width > 0)
            {
                // Clearing first means repeated calls replace the items instead of adding more.
                _completionBar.RemoveAllViews();

                var itemMargin = (int)(Resources.GetDimension(Resource.Dimension.completion_view_item_margin));
                var itemSize = (int)(Resources.GetDimension(Resource.Dimension.completion_view_item_size));

                var isFirstItem = true;
                // One slot is subtracted from the fitting count. With a width of 300, size 20 and
                // margin 10, 300 / 30 - 1 = 9 slots. A very narrow view gives -1, and a loop count
                // of -1 adds nothing.
                var freeSlots = Width / (itemSize + itemMargin) - 1;

                // Slots are handed out to not-started sets first, then attempted, then completed.
                // With 5 completed, 3 attempted, 4 not started and 9 slots, the result is 4 not
                // started, 3 attempted and 2 completed.
                var setsNotStartedToShow = freeSlots >= setsNotStarted ? setsNotStarted : freeSlots;
                freeSlots -= setsNotStartedToShow;

                var setsAttemptedToShow = freeSlots >= setsAttempted ? setsAttempted : freeSlots;
                freeSlots -= setsAttemptedToShow;

                var setsCompletedToShow = freeSlots >= setsCompleted ? setsCompleted : freeSlots;

                // Items are added in the order completed, attempted, not started. The drawing
                // order is therefore the reverse of the order in which slots were allocated.
                for (int i = 0; i < setsCompletedToShow; i++)
                {
                    AddCompletionViewItem(_completionBar, 1f, itemSize, itemMargin, isFirstItem);
                    isFirstItem = false;
                }

                for (int i = 0; i < setsAttemptedToShow; i++)
                {
                    AddCompletionViewItem(_completionBar, 0.5f, itemSize, itemMargin, isFirstItem);
                    isFirstItem = false;
                }

                for (int i = 0; i < setsNotStartedToShow; i++)
                {
                    AddCompletionViewItem(_completionBar, 0, itemSize, itemMargin, isFirstItem);
                    isFirstItem = false;
                }

                // Uses the full counts, not the counts shown, so the check mark does not depend on
                // how many items fit.
                _checkMarkView.Visibility = (setsAttempted == 0 && setsNotStarted == 0) ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                AddOnLayoutChangeListener(this);
            }
        }

        private void AddCompletionViewItem(ViewGroup containerView, float completionRatio, int itemSize, int itemMargin, bool firstItem = false)
        {
            // Inflating with no parent leaves the item without layout params until AddView
            // supplies them below.
            var itemView = (LinearLayout)Inflate(Context, Resource.Layout.TopicSetCompletionBarItemView, null);

            var topLayoutView = itemView.FindViewById<View>(Resource.Id.topicSets_completionBarItemView_topLayout);
            var bottomLayoutView = itemView.FindViewById<View>(Resource.Id.topicSets_completionBarItemView_bottomLayout);

            ((LinearLayout.LayoutParams)topLayoutView.LayoutParameters).Weight = 1 - completionRatio;
            ((LinearLayout.LayoutParams)bottomLayoutView.LayoutParameters).Weight = completionRatio;

            // The width of 0 passed here is replaced by itemSize a few lines later, and the height
            // fills the bar.
            var layoutParams = new LinearLayout.LayoutParams(0, LayoutParams.MatchParent);
            layoutParams.MarginStart = itemMargin;
            layoutParams.Height = LayoutParams.MatchParent;
            layoutParams.Width = itemSize;

            // The first item has no start margin, so the row starts flush with the bar's edge.
            if (firstItem)
            {
                layoutParams.MarginStart = 0;
            }

            containerView.AddView(itemView, layoutParams);
        }

        public void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
        {
            // The listener is removed first so that a single layout change causes only one
            // rebuild. If the width is still 0, the rebuild registers the listener again.
            RemoveOnLayoutChangeListener(this);

            _handler.Post(() =>
            {
                InitCompletionView(_setCompleted, _setAttempted, _setNotStarted);
            });
        }
    }
}
