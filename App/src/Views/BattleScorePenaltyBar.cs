/*
 * A segmented penalty bar. InitPenaltyView fills an inner horizontal layout with equal-width
 * segments, and UpdatePenaltyBarColors then paints them by the number of correct answers. The
 * inner layout's own background shows through the gaps left by segment margins. A border child
 * with a gradient background draws the frame.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using App.Core.Styles;
using Android.OS;

namespace App.Views
{
	public class BattleScorePenaltyBar : FrameLayout
	{
		LinearLayout _penaltyBar;
		View _border;

		public BattleScorePenaltyBar(Context context) : base(context)
		{
			Initialize();
		}

		public BattleScorePenaltyBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}
			
		public BattleScorePenaltyBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{
			Inflate(Context, Resource.Layout.bar_penalty, this);
			SetBackgroundResource (Resource.Drawable.bk_penality_bar_shape);
		}

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();

			_penaltyBar = FindViewById<LinearLayout>(Resource.Id.penaltyLayout);

			_border = FindViewById<View>(Resource.Id.borderLayout);
			// Outline clipping and the border view are switched on only from Lollipop (API 21)
			// onward.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop) {
				ClipToOutline = true;
				_border.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Rebuilds the segments from scratch; a count of 0 or less leaves any existing segments in
		/// place. Each segment has width 0 and weight 1, so all share the width equally. The first
		/// segment has no start margin, and every segment but the last has no end margin. For
		/// example, 3 segments get start/end margins of 0/0, sep/0 and sep/sep.
		/// </summary>
		public void InitPenaltyView(int viewNumber)
		{
			if (viewNumber > 0)
			{
				int separationMargin = (int) Resources.GetDimension(Resource.Dimension.penaltyBarSeparation);
		
				_penaltyBar.RemoveAllViews ();
				for (int i = 0; i < viewNumber; i++)
				{
					View child = new View(Context);
					LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(0, LayoutParams.MatchParent)
					{
						Weight = 1,
						MarginStart = separationMargin,
						MarginEnd = separationMargin
					};
					if (i == 0)
					{
						layoutParams.MarginStart = 0;
					}
					if (i != viewNumber - 1)
					{
						layoutParams.MarginEnd = 0;
					}

					_penaltyBar.AddView(child, i, layoutParams);
				}
			}
		}

		/// <summary>
		/// The first correctAnswerNumber segments get Shade2 and the rest get Expose1. The Expose2
		/// background and the border stroke of the same color frame them. The border's background
		/// must be a GradientDrawable, or the cast throws.
		/// </summary>
		public void UpdatePenaltyBarColors(int correctAnswerNumber, BaseStyles styles)
		{
			Android.Graphics.Color redColor = styles.Expose2.GetValue();
			_penaltyBar.SetBackgroundColor(redColor);

			GradientDrawable gradientDrawable = (GradientDrawable)_border.Background;
			int strokeWidth = Resources.GetDimensionPixelSize(Resource.Dimension.penaltyBarSeparation);
			gradientDrawable.SetStroke(strokeWidth, redColor);

			var numberOfChild = _penaltyBar.ChildCount;
			for (int i = 0; i < numberOfChild; i++)
			{
				View childView = _penaltyBar.GetChildAt(i);
				if (i < correctAnswerNumber)
				{
					childView.SetBackgroundColor(styles.Shade2.GetValue());
				}
				else
				{
					childView.SetBackgroundColor(styles.Expose1.GetValue());
				}
			}
		}
	}
}
