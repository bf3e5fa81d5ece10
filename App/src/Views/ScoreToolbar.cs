/*
 * Abstract toolbar layout that shows question progress and a score. Subclasses supply the two text
 * views, which may be null, and implement the visibility and color updates. A score update either
 * sets the text directly or counts up from the number currently shown and then plays a bump
 * animation.
 */
namespace App.Views
{
	using Core.Styles;

	using Android.Content;
	using Android.Util;
	using Android.Widget;
	using Android.Views;

	using System;

	public abstract class ScoreToolbar : LinearLayout
	{

		protected abstract TextView QuestionNumberValueView { get; }
		protected abstract TextView ScoreValueView { get; }

		public ScoreToolbar(Context context) : base(context) { }

		public ScoreToolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public ScoreToolbar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();
		}

		public virtual void UpdateCurrentQuestionView(int currentQuestionIndex, int totalQuestionCount)
		{
			if (QuestionNumberValueView != null)
			{
				var text = "0/0";
				if (currentQuestionIndex >= 0) {
					// Converts the zero-based index to one-based, so index 2 of 10 shows "3/10". A
					// negative index keeps "0/0".
					text = (currentQuestionIndex + 1) + "/" + totalQuestionCount;
				}
				QuestionNumberValueView.Text = text;
			}
		}

		public ViewStates ViewState(bool visible)
		{
			if (!visible) return ViewStates.Gone;
			return ViewStates.Visible;
		}

		public abstract void UpdateVisiblity(bool visible);

		public virtual void UpdateScore(int score, BaseStyles style, bool animated = true)
		{
			if (ScoreValueView != null)
			{
				if (animated)
				{
					// The starting value is parsed from the view's current text, so that text must
					// already hold an integer or Int32.Parse throws.
					new AnimationHelper().IncrementToNumber(ScoreValueView, Int32.Parse(ScoreValueView.Text), score, () =>
					{
						new AnimationHelper().Bump(ScoreValueView, () =>
						{

						}, 1.5f, 0.8, 0d);
					}, 0.5, 0d);
				}
				else
				{
					ScoreValueView.Text = score.ToString();

				}

			}
		}

		public abstract void UpdateColors(BaseStyles styles);
	}
}
