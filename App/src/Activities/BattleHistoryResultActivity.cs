/*
 * Shows one past battle result. The BattleResultViewModel is read back from the launching intent
 * through GlobalNavigation and handed to a new BattleResultFragment on first creation. When no
 * view model comes back, the activity finishes immediately and shows nothing.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using App.Core.ViewModel;
using App.Core.Helpers;
using Android.Support.V7.App;
using App.Helpers;
using App.Core;
using App.Fragments;

namespace App.Activities
{
    [Activity(ParentActivity = typeof(BattleHistoryActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.BattleHistoryActivity")]
    public class BattleHistoryResultActivity : BaseActivity
	{
		protected override void OnCreate(Bundle bundle)
        {
			var resultViewModel = GlobalNavigation.GetParameter<BattleResultViewModel>(Intent);
			// The base OnCreate still has to run before Finish. Passing null keeps the fragment
			// manager from restoring fragments that depended on the missing view model.
			if (resultViewModel == null)
			{
				// It cannot navigate
				base.OnCreate(null);
				Core.Debug.Log.Console("Cannot recover navigation, killing activity!!!");
				this.Finish(); // Cannot recover navigate, kill this activity!
				return;
			}

			base.OnCreate(bundle);
            ActionBarTitle = TogetherStrings.Localize("BattleResultTitle");

			// Only on fresh creation, because restored fragments already exist.
			if (bundle == null)
            {
                BattleResultFragment fr = BattleResultFragment.NewInstance(resultViewModel);
                Android.Support.V4.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                ft.Replace(Resource.Id.content_frame, fr);
                ft.Commit();
            }
		}

		protected override int LayoutResource
		{
			get { return Resource.Layout.main_activity_view; }
		}
    }
}
