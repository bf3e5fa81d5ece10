/*
 * Shows the login screen: it sets a localized action-bar title and, on first creation only, puts a
 * login tabs fragment into the content container.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using App.Core;
using App.Fragments;

namespace App.Activities
{
	[Activity(Label = "Login", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize, LaunchMode = LaunchMode.SingleInstance)]
	public class LoginActivity : BaseActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			ActionBarTitle = TogetherStrings.Localize("LoginTitle");
			var frag = LoginTabsFragment.NewInstance(false);
			// On recreation the fragment manager brings back the earlier fragment, so the new
			// instance built above is left unused.
			if(bundle == null)
			{
				var transaction = SupportFragmentManager.BeginTransaction();
				transaction.Replace(Resource.Id.contentLayout, frag);
				transaction.Commit();
			}
		}

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.login_activity;
			}
		}
	}
}
