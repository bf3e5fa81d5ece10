/*
 * Provides a five-star rating bar for a finished quiz. Touch events handed to
 * OnTouchEvaluateStarsViewEvent are turned into a 1-based star number from the x position over the
 * star row, mirrored for RTL. A move sets LevelRating, which clamps the value and redraws the
 * stars. A release raises RatingChanged. InitBaseStyles must run before the first redraw, because
 * unfilled stars are tinted with a style colour.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using App.Core;
using App.Core.Styles;
using Color = Android.Graphics.Color;

namespace App.Views
{
    public class QuizEvaluateView : RelativeLayout
    {
        private BaseStyles _baseStyles;
        private bool _isRTL;

        private LinearLayout _evaluateLayout;
        private View _evaluateSeparator;
        private TextView _evaluateLabelView;
        private LinearLayout _evaluateStarsLayout;

        /// <summary>
        /// Raised only when a touch on the star row is released, and it carries the rating computed
        /// from the release point.
        /// </summary>
        public EventHandler<int> RatingChanged;

        public int _levelRating;
        public int LevelRating
        {
            get { return _levelRating; }

            // Clamps to the range 1–5 before storing and redrawing, so setting 0 gives 1 and
            // setting 7 gives 5.
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                if (value > 5)
                {
                    value = 5;
                }

                _levelRating = value;
                UpdateLevelRating(_levelRating);
            }
        }

        public QuizEvaluateView(Context context) : base(context)
        {
            Initialize();
            // Created in code, the view is not inflated, so OnFinishInflate is called here.
            OnFinishInflate();
        }

        /// <summary>
        /// When the view is inflated from XML, the framework calls OnFinishInflate itself once
        /// inflation finishes.
        /// </summary>
        public QuizEvaluateView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public QuizEvaluateView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
            OnFinishInflate();
        }

        private void Initialize()
        {
            _isRTL = LocalizationHelper.IsRTL();
            // Inflates the layout with this view as its root, so the children exist before
            // OnFinishInflate looks them up.
            Inflate(Context, Resource.Layout.QuizFeedbackEvaluateView, this);
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            _evaluateLayout = FindViewById<LinearLayout>(Resource.Id.QuizResultEvaluate_layout);
            _evaluateSeparator = FindViewById<View>(Resource.Id.QuizResultEvaluate_separator);
            _evaluateLabelView = FindViewById<TextView>(Resource.Id.QuizResultEvaluate_label);
            _evaluateLabelView.Text = "QuizResultEvaluateHint".Localize();
            _evaluateStarsLayout = FindViewById<LinearLayout>(Resource.Id.QuizResultEvaluate_rating);

        }

        public void InitBaseStyles(BaseStyles baseStyles)
        {
            _baseStyles = baseStyles;
            _evaluateLayout.SetBackgroundColor(_baseStyles.ColorBackgroundLine.GetValue());
            _evaluateLabelView.SetTextColor(_baseStyles.ColorTextOverDark.GetValue());
            _evaluateSeparator.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());
        }

        public int[] GetEvaluateStarsViewLocationInWindow()
        {
            // The array holds the star row's x and y in window coordinates.
            int[] position = new int[2];
            _evaluateStarsLayout.GetLocationInWindow(position);
            return position;
        }

        public bool OnTouchEvaluateStarsViewEvent(MotionEvent e)
        {
            // The star row's window x is subtracted from the event x to get an offset along the
            // row.
            float x = e.GetX() - GetEvaluateStarsViewLocationInWindow()[0];

            if (_isRTL)
            {
                // In RTL the offset is measured from the right edge, so the first star sits on the
                // right.
                x = _evaluateStarsLayout.Width - x;
            }

            // Integer width of one star, e.g. a 250 px row gives 50, so x = 120 on the row (the third star) gives rating 3.
            var unitWidth = _evaluateStarsLayout.Width / 5;

            // The +1 makes the leftmost star rating 1. An offset of 0–49 on a 250 px row gives 1.
            var rating = (int)(x / unitWidth) + 1;

            if (e.Action == MotionEventActions.Move)
            {
                LevelRating = rating;
            }
            else if (e.Action == MotionEventActions.Up)
            {
                RatingChanged?.Invoke(this, rating);
            }

            return true;
        }

        void UpdateLevelRating(int levelRating)
        {
            for (int i = 0; i < _evaluateStarsLayout.ChildCount; i++)
            {
                ImageView imageView = (ImageView)_evaluateStarsLayout.GetChildAt(i);

                // Assumes every child of the star row is an ImageView. The first levelRating
                // children become orange stars, and the rest become gray stars tinted with the
                // background colour.
                if (i < levelRating)
                {
                    imageView.SetImageResource(Resource.Drawable.star_orange);
                    imageView.ClearColorFilter();
                }
                else
                {
                    imageView.SetImageResource(Resource.Drawable.star_gray);
                    imageView.SetColorFilter(_baseStyles.ColorBackground.GetValue(), Android.Graphics.PorterDuff.Mode.SrcIn);
                }
            }
        }
    }
}
