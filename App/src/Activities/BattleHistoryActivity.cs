/*
 * Shows the battle history list in a BattleHistoryFragment under a localized title, and creates
 * the fragment only on first launch.
 */
using Android.App;
using Android.OS;
using App.Core;
using Android.Content.PM;
using App.Fragments;

namespace App.Activities
{
    [Activity(ParentActivity = typeof(BattleHomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.BattleHomeActivity")]
    public class BattleHistoryActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

            // The title is set on every creation, including recreation from a saved bundle. The
            // fragment is added only when the bundle is null.
            ActionBarTitle = TogetherStrings.Localize("BattleHistoryTitle");

			if (bundle == null)
			{
				BattleHistoryFragment fr = new BattleHistoryFragment();
				var ft = SupportFragmentManager.BeginTransaction();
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
