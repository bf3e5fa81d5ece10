using Android.Content;
using Android.Util;
using Android.Widget;

namespace App.Views
{
	/// <summary>
	/// The app's plain button; its screens set text, colours and background themselves.
	/// </summary>
	public class BaseButton : Button
	{
		public BaseButton(Context context) : base(context)
		{
		}

		public BaseButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public BaseButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}
	}
}
