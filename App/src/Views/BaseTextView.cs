using Android.Content;
using Android.Util;
using Android.Widget;

namespace App.Views
{
	/// <summary>
	/// The app's text view; layouts use it for every label the screens set or colour.
	/// </summary>
	public class BaseTextView : TextView
	{
		public BaseTextView(Context context) : base(context)
		{
		}

		public BaseTextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public BaseTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}
	}
}
