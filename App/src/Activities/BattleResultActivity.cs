/*
 * Shows a battle result, built either from a result id carried as an int extra or from a
 * BattleResultViewModel stored through GlobalNavigation. The id extra wins when both are present.
 * A new intent reaching the single-top instance replaces the fragment only when it carries the id
 * extra. Intents without it leave the current result on screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using App.Fragments;
using App.Core.ViewModel;
using Android.Support.V7.App;
using Android.Views;
using App.Core;
using App.Helpers;
using App.Core.Helpers;

namespace App.Activities
{
	[Activity(Label = "BattleResult", ParentActivity = typeof(BattleHomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.BattleHomeActivity")]
	public class BattleResultActivity : BaseActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			BattleResultViewModel resultViewModel = null;

			if (Intent.HasExtra(ViewModelLocator.BattleResultIdParam))
			{
				// Here the view model is built from the id alone rather than passed in whole.
				resultViewModel = new BattleResultViewModel(Intent.GetIntExtra(ViewModelLocator.BattleResultIdParam, 0));
			}
			else
			{
				resultViewModel = GlobalNavigation.GetParameter<BattleResultViewModel>(Intent);
				// With neither source there is nothing to show. Base OnCreate runs with null so no
				// saved fragments are restored before Finish.
				if (resultViewModel == null)
				{
					// It cannot navigate
					base.OnCreate(null);
					Core.Debug.Log.Console("Cannot recover navigation, killing activity!!!");
					this.Finish(); // Cannot recover navigate, kill this activity!
					return;
				}
			}

			base.OnCreate(bundle);
            ActionBarTitle = TogetherStrings.Localize("BattleResultTitle");

			if (bundle == null)
			{
				CreateAndDisplayFragment(resultViewModel);
			}
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);

			// Unlike OnCreate, this path tries no GlobalNavigation fallback.
			if (intent.HasExtra(ViewModelLocator.BattleResultIdParam))
			{
				BattleResultViewModel resultViewModel = new BattleResultViewModel(intent.GetIntExtra(ViewModelLocator.BattleResultIdParam, 0));
				CreateAndDisplayFragment(resultViewModel);
			}
		}

		private void CreateAndDisplayFragment(BattleResultViewModel resultViewModel)
		{
			var battleResultFragment = BattleResultFragment.NewInstance(resultViewModel);
			var fragmentTransaction = SupportFragmentManager.BeginTransaction();
			fragmentTransaction.Replace(Resource.Id.content_frame, battleResultFragment);
			fragmentTransaction.Commit();
		}

		protected override int LayoutResource
		{
			get { return Resource.Layout.main_activity_view; }
		}
	}
}
