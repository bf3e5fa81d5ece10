using Android.Content;
using Android.Util;
using App.Core.Model;

namespace App.Views
{
	/// <summary>
	/// An answer button: holds its option, whether it still takes answers, and how its text may
	/// shrink to fit (Refit down to MinTextSize).
	/// </summary>
	public class QuestionButton : NormalButton
	{
		public QuestionButton(Context context) : base(context)
		{
		}

		public QuestionButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public QuestionButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		public Option Option { get; set; }

		public bool Disabled { get; set; }

		public float MinTextSize { get; set; }

		public bool Refit { get; set; }
	}
}
