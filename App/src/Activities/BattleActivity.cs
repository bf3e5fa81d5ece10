/*
 * Runs a battle from the BattleViewModel passed through GlobalNavigation, and finishes at once
 * when that view model cannot be read back from the intent. On first creation it shows a
 * BattleFragment built from the view model. Once resumed, it tells the notification manager to
 * postpone messages, and the empty back handler swallows the back key.
 */
using System;
using Android.App;
using Android.OS;
using App.Fragments;
using App.Core.ViewModel;
using App.Core;
using Android.Content.PM;
using Android.Views;
using App.Helpers;
using Android.Support.V7.App;
using App.Core.Helpers;

namespace App.Activities
{
	[Activity(Label = "Battle", ParentActivity = typeof(BattleHomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.BattleHomeActivity")]
	public class BattleActivity : BaseActivity
    {
		protected override void OnCreate(Bundle bundle)
        {
			var battlePreparation = GlobalNavigation.GetParameter<BattleViewModel>(Intent);
			// The base OnCreate must still run before Finish. Passing null keeps saved fragments
			// that would need the missing view model from being restored.
			if (battlePreparation == null)
			{
				// It cannot navigate
				base.OnCreate(null);
				Core.Debug.Log.Console("Cannot recover navigation, killing activity!!!");
				this.Finish(); // Cannot recover navigate, kill this activity!
				return;
			}

			base.OnCreate(bundle);

			if (bundle == null)
			{
				var fr = BattleFragment.NewInstance(battlePreparation);
				var ft = SupportFragmentManager.BeginTransaction();
				ft.Replace(Resource.Id.content_frame, fr);
		        ft.Commit();
			}
		}

        protected override void OnPostResume()
        {
            base.OnPostResume();

            // Disable incoming messages during battle
            App.Core.Notification.NotificationManager.Instance.PostponeMessages = true;
        }

		// disable back button during battle

		public override void OnBackPressed()
        {
        }

		protected override int LayoutResource
		{
			get { return Resource.Layout.main_activity_view_battle_layout; }
		}
    }
}
