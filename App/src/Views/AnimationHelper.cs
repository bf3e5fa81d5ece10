using System;
using Android.Animation;
using Android.Views;
using Android.Widget;

namespace App.Views
{
	/// <summary>
	/// Small view animations. Durations and delays are in seconds, except for AnimateViews.
	/// </summary>
	public class AnimationHelper
	{
		/// <summary>
		/// Runs the animators together for durationMs milliseconds, then calls onDone.
		/// </summary>
		public static void AnimateViews(EventHandler onDone, int durationMs, params ObjectAnimator[] animators)
		{
			var set = new AnimatorSet();
			set.PlayTogether(animators);
			set.SetDuration(durationMs);
			if (onDone != null)
				set.AnimationEnd += onDone;
			set.Start();
		}

		public void FadeIn(View view, Action onEnd)
		{
			Start(ObjectAnimator.OfFloat(view, "alpha", 0f, 1f), onEnd, 0.3, 0);
		}

		/// <summary>
		/// Grows the view to scale and back.
		/// </summary>
		public void Bump(View view, Action onEnd = null, float scale = 1.5f, double duration = 0.8, double delay = 0)
		{
			var set = new AnimatorSet();
			set.PlayTogether(ObjectAnimator.OfFloat(view, "scaleX", 1f, scale, 1f), ObjectAnimator.OfFloat(view, "scaleY", 1f, scale, 1f));
			Start(set, onEnd, duration, delay);
		}

		/// <summary>
		/// Counts the view's text up from one number to the other; it ends showing the last one.
		/// </summary>
		public void IncrementToNumber(TextView view, int from, int to, Action onEnd, double duration = 1, double delay = 0)
		{
			view.Text = from.ToString();
			var counter = ValueAnimator.OfInt(from, to);
			counter.Update += (sender, e) => view.Text = e.Animation.AnimatedValue.ToString();
			Start(counter, () => {
				view.Text = to.ToString();
				onEnd?.Invoke();
			}, duration, delay);
		}

		static void Start(Animator animator, Action onEnd, double duration, double delay)
		{
			animator.SetDuration((long)(duration * 1000));
			animator.StartDelay = (long)(delay * 1000);
			if (onEnd != null)
				animator.AnimationEnd += (sender, e) => onEnd();
			animator.Start();
		}
	}
}
