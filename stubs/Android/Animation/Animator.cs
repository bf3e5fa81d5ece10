// Stand-in for Android.Animation: animations jump to their end values at once and run their end handlers.
using System;
using System.Linq;
using Android.Views;

namespace Android.Animation
{
	public abstract class Animator : Java.Lang.Object
	{
		public long Duration { get; private set; }
		public long StartDelay { get; set; }

		public event EventHandler AnimationEnd;

		public virtual Animator SetDuration (long duration)
		{
			Duration = duration;
			return this;
		}

		/// <summary>
		/// In this stub the end values are applied and AnimationEnd is raised at once, with
		/// Duration and StartDelay ignored. Android animates over time and reports the end later.
		/// </summary>
		public void Start ()
		{
			Apply ();
			AnimationEnd?.Invoke (this, EventArgs.Empty);
		}

		internal abstract void Apply ();
	}

	public class ValueAnimator : Animator
	{
		internal float [] Values = new float [0];
		internal bool Ints;

		public Java.Lang.Object AnimatedValue { get; private set; }

		public event EventHandler<AnimatorUpdateEventArgs> Update;

		public static ValueAnimator OfInt (params int [] values) { return new ValueAnimator { Values = values.Select (v => (float)v).ToArray (), Ints = true }; }

		internal override void Apply ()
		{
			if (Values.Length == 0)
				return;
			var end = Values [Values.Length - 1];
			AnimatedValue = Ints ? (Java.Lang.Object)(int)end : end;
			SetEnd (end);
			Update?.Invoke (this, new AnimatorUpdateEventArgs (this));
		}

		internal virtual void SetEnd (float value) { }

		public class AnimatorUpdateEventArgs : EventArgs
		{
			public AnimatorUpdateEventArgs (ValueAnimator animation) { Animation = animation; }
			public ValueAnimator Animation { get; private set; }
		}
	}

	public sealed class ObjectAnimator : ValueAnimator
	{
		Java.Lang.Object _target;
		string _property;

		public static ObjectAnimator OfFloat (Java.Lang.Object target, string propertyName, params float [] values)
		{
			return new ObjectAnimator { _target = target, _property = propertyName, Values = values };
		}

		internal override void SetEnd (float value)
		{
			var view = _target as View;
			switch (_property) {
			case "x": view.SetX (value); break;
			case "y": view.SetY (value); break;
			case "alpha": view.Alpha = value; break;
			default:
				var name = char.ToUpperInvariant (_property [0]) + _property.Substring (1);
				var p = _target.GetType ().GetProperty (name);
				if (p != null)
					p.SetValue (_target, value);
				else
					_target.GetType ().GetMethod ("Set" + name, new [] { typeof (float) })?.Invoke (_target, new object [] { value });
				break;
			}
		}
	}

	public sealed class AnimatorSet : Animator
	{
		Animator [] _items = new Animator [0];

		public void PlayTogether (params Animator [] items) { _items = items; }
		/// <summary>
		/// This stub starts each item right away, one after another, as PlayTogether does, unlike
		/// Android, which waits for each to finish.
		/// </summary>
		public void PlaySequentially (params Animator [] items) { _items = items; }

		internal override void Apply ()
		{
			foreach (var a in _items)
				a.Start ();
		}
	}
}
