/*
 * Hosts the battle home screen in either challenge mode or normal battle mode. Each creation
 * without saved state, and each new intent, rebuilds a BattleHomeFragment. The fragment's settings
 * come from the intent's BattleHomeViewModel when present, otherwise from boolean extras. The
 * action bar title is set to match the mode.
 */
using Android.App;
using Android.OS;
using App.Core.ViewModel;
using Android.Content.PM;
using App.Core;
using Android.Content;
using App.Fragments;

namespace App.Activities
{
	[Activity(ParentActivity = typeof(HomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.HomeActivity")]
	public class BattleHomeActivity : BaseActivity
	{
		/// <summary>
		/// Static, so the last mode survives across instances within the process. It serves as the
		/// fallback when an intent names no mode.
		/// </summary>
		private static bool _isChallengeMode = false;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			if (savedInstanceState == null)
			{
				CreateAndDisplayFragment(this.Intent);
			}
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);

			CreateAndDisplayFragment(intent);
		}

		private void CreateAndDisplayFragment(Intent intent)
		{
			// A view model from the navigation service carries the same values as the extras.
			var parameter = GlobalNavigation.GetParameter<BattleHomeViewModel>(intent);
			var shouldScrollToChallenges = parameter?.ScrollToChallenges ?? intent.GetBooleanExtra(ViewModelLocator.ShouldScrollToChallengesListParam, false);

			// Example: one intent sets challenge mode to true. A later intent with neither a view
			// model nor the extra keeps true, so the challenge title stays.
			_isChallengeMode = parameter?.IsChallengeView ?? intent.GetBooleanExtra(ViewModelLocator.BattleHomeIsChallenge, _isChallengeMode);
			ActionBarTitle = _isChallengeMode ? TogetherStrings.Localize("BattleChallengeTitle") : TogetherStrings.Localize("BattleModeTitle");

			var battleHomeFragment = BattleHomeFragment.NewInstance(shouldScrollToChallenges, _isChallengeMode, parameter?.JumpToResult ?? 0);
			var fragmentTransaction = SupportFragmentManager.BeginTransaction();
			fragmentTransaction.Replace(Resource.Id.content_frame, battleHomeFragment);
			fragmentTransaction.Commit();
		}

		protected override int LayoutResource
		{
			get { return Resource.Layout.main_activity_view; }
		}
	}
}
