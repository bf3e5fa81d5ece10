using Android.Support.V7.App;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using Ixsavik.Toolkit.Services;

namespace Ixsavik.Toolkit
{
	/// <summary>
	/// Base of the app's activities: it knows the activity in front, which the navigation and
	/// dialog services start from.
	/// </summary>
	public abstract class BaseActivity : AppCompatActivity
	{
		public static BaseActivity CurrentActivity { get; private set; }

		protected static NavigationService GlobalNavigation {
			get { return (NavigationService)SimpleIoc.Default.GetInstance<INavigationService> (); }
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			CurrentActivity = this;
		}
	}
}
