using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace App.Views
{
	/// <summary>
	/// A home screen entry drawn as a bar item. The bar item is inflated from the topic row layout,
	/// whose root is a BarItem, so its children are found when it finishes inflating; layouts give
	/// a HomeButton no children of their own.
	/// </summary>
	public class HomeButton : FrameLayout
	{
		public HomeButton(Context context) : base(context)
		{
			Initialize();
		}

		public HomeButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public HomeButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		public BarItem BarItemView { get; private set; }

		void Initialize()
		{
			BarItemView = (BarItem)LayoutInflater.From(Context).Inflate(Resource.Layout.TopicItemView, this, false);
			AddView(BarItemView);
		}
	}
}
