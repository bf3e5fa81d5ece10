/*
 * Shows the user's and the opponent's fight records before a battle and plays a timed entrance and
 * exit around them. NewInstance puts the BattleViewModel into FragmentCache, and OnCreate takes it
 * back out, so NewInstance must run before the fragment is created. ViewModelToView copies wins,
 * losses and names from the model, and InitBaseStyles chooses dark or white icons and colours from
 * the styles. Each resume starts a new sequence: both panels slide in, a pool thread waits, then
 * both panels slide out and AnimationDone is raised. _animationSequence ties each delayed step to
 * the run that started it, so a step left over from an earlier run is dropped.
 */
using System;
using System.Threading;
using Android.Animation;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Core;
using App.Core.Model;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Views;
using GalaSoft.MvvmLight;
using Ixsavik.Toolkit;

namespace App.Fragments
{
	/// <summary>
	/// Pre-fight screen: the user's record slides down from the top, the opponent's slides up from
	/// the bottom, "vs" shows for ANIMATION_BREAK ms, then both slide back out.
	/// </summary>
	public class BattleStatsFragment : BaseFragment
	{
		const string BATTLE_VIEW_MODEL_KEY = "BattleViewModelKey"; 
		/// <summary>
		/// Raised once the exit slide has finished, with this fragment as sender and
		/// EventArgs.Empty.
		/// </summary>
		public event EventHandler AnimationDone;
		/// <summary>
		/// ANIMATION_DURATION is passed to AnimationHelper for each slide, and ANIMATION_BREAK is
		/// the Thread.Sleep time between the two slides.
		/// </summary>
		const int ANIMATION_DURATION = 500;
		const int ANIMATION_BREAK = 3000;

		#region UI References

		View _root;
		LinearLayout _userLayout;
		ImageView _userWonImageView;
		BaseTextView _userWonTextView;
		View _userVerticalStroke;
		ImageView _userLostImageView;
		BaseTextView _userLostTextView;
		View _userHorizontalStroke; 
		BaseTextView _userNameTextView; 
		BaseTextView _battleStatsVsTextView; 

		LinearLayout _oppLayout;
		ImageView _oppWonImageView;
		BaseTextView _oppWonTextView;
		View _oppVerticalStroke;
		ImageView _oppLostImageView;
		BaseTextView _oppLostTextView;				
		BaseTextView _oppNameTextView;
		View _oppHorizontalStroke;
        
		LinearLayout _oppResultLinearLayout;
		BaseTextView _oppUnknownTextView;

		#endregion

		#region ViewModel

		BattleViewModel BattleViewModel
		{
			get
			{ 
				return _viewModelBase as BattleViewModel;
			}
		}

		#endregion

		/// <summary>
		/// These fields are replaced at each phase, so they only ever hold the animators of the
		/// latest slide.
		/// </summary>
		ObjectAnimator _userLayoutAnim;
		ObjectAnimator _oppLayoutAnim;
		/// <summary>
		/// Raised by each PerformFirstAnimation; a pause callback that captured an older value sees
		/// the mismatch and stops.
		/// </summary>
		int _animationSequence;

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.content_battle;
			}
		}

		public static BattleStatsFragment NewInstance(BattleViewModel battleViewModel)
		{
			// The view model is stored in FragmentCache rather than the bundle, so it is only
			// available in this process.
			FragmentCache.Instance.SaveFragmentParameter(BATTLE_VIEW_MODEL_KEY, battleViewModel);
			// The bundle stays empty. Every instance reads the same cache key, so the view model
			// that was saved last is the one OnCreate finds.
			return new BattleStatsFragment()
			{
				Arguments = new Bundle()
			};
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The `as` cast also gives null when the cached object is some other type, and that
			// case reaches the throw below as well.
			_viewModelBase = FragmentCache.Instance.GetFragmentParameter(BATTLE_VIEW_MODEL_KEY) as BattleViewModel;
			// This screen cannot work without a view model, so a missing cache entry throws at
			// once.
			if (_viewModelBase == null)
			{
				throw new FragmentsViewModelException(typeof(BattleStatsFragment).Name);
			}
			// After the throw _viewModelBase cannot be null here, so the styles always come from
			// the view model.
			_baseStyles = BattleViewModel != null ? BattleViewModel.Styles : null;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_root = base.OnCreateView(inflater, container, savedInstanceState);

			_userLayout = _root.FindViewById<LinearLayout>(Resource.Id.battle_user_layout);
			_oppLayout = _root.FindViewById<LinearLayout>(Resource.Id.battle_opp_layout);

			_userWonImageView = _root.FindViewById<ImageView>(Resource.Id.battle_user_won_image);
			_userWonTextView = _root.FindViewById<BaseTextView>(Resource.Id.battle_user_won_text);

			_userVerticalStroke = _root.FindViewById<View>(Resource.Id.battle_user_divider_vertical);
			_userLostImageView = _root.FindViewById<ImageView>(Resource.Id.battle_user_lost_image);
			_userLostTextView = _root.FindViewById<BaseTextView>(Resource.Id.battle_user_lost_text);

			_userHorizontalStroke = _root.FindViewById<View>(Resource.Id.battle_user_divider_horizontal);
			_userNameTextView = _root.FindViewById<BaseTextView>(Resource.Id.battle_user_name);
			_battleStatsVsTextView = _root.FindViewById<BaseTextView>(Resource.Id.battle_stats_vs);

			_oppResultLinearLayout = _root.FindViewById<LinearLayout>(Resource.Id.battle_opp_result);
			_oppUnknownTextView = _root.FindViewById<BaseTextView>(Resource.Id.battle_opp_unknown_text);

			_oppHorizontalStroke = _root.FindViewById<View>(Resource.Id.battle_result_divider_horizontal);
			_oppWonImageView = _root.FindViewById<ImageView>(Resource.Id.battle_result_won_image);
			_oppWonTextView = _root.FindViewById<BaseTextView>(Resource.Id.battle_result_won_text);

			_oppVerticalStroke = _root.FindViewById<View>(Resource.Id.battle_result_divider_vertical);
			_oppLostImageView = _root.FindViewById<ImageView>(Resource.Id.battle_result_lost_image);
			_oppLostTextView = _root.FindViewById<BaseTextView>(Resource.Id.battle_result_lost_text); 
			_oppNameTextView = _root.FindViewById<BaseTextView>(Resource.Id.battle_opp_name);

			// Must run after every lookup above, because InitBaseStyles uses each field. It reads
			// _baseStyles without a null check, so it depends on OnCreate having set the styles.
			InitBaseStyles();

			return _root;
		}

		public override void OnResume()
		{
			base.OnResume();
			// Runs on every resume, so returning to the fragment replays the whole sequence.
			PerformFirstAnimation();
		}

		#region ViewModel Methods

		protected override void ViewModelToView()
		{
			// The user's player is read with no null branch. Only the opponent has a fallback.
			BattlePlayer user = BattleViewModel.Model.Player;
			_userWonTextView.Text = user.FightsWon.ToString();
			_userLostTextView.Text = user.FightsLost.ToString();
			_userNameTextView.Text = user.Displayname;

			BattlePlayer opp = BattleViewModel.Model.Opponent;
			// No opponent yet: the record is replaced by a waiting message and the name by a
			// question mark.
			if (opp == null)
			{	
				_oppResultLinearLayout.Visibility = ViewStates.Gone;
				_oppUnknownTextView.Visibility = ViewStates.Visible;
				_oppNameTextView.Text = "?"; 
				_oppUnknownTextView.Text = TogetherStrings.Localize("BattleLaunchTextWaiting");
			}
			else
			{ 
				_oppResultLinearLayout.Visibility = ViewStates.Visible;
				_oppUnknownTextView.Visibility = ViewStates.Gone;
				_oppWonTextView.Text = opp.FightsWon.ToString();
				_oppLostTextView.Text = opp.FightsLost.ToString();
				_oppNameTextView.Text = opp.Displayname;
			} 
		}

		#endregion

		public override void InitBaseStyles()
		{
			base.InitBaseStyles();

			// Dark text gets the plain icons at 0.65 alpha. Light text gets the white variants,
			// and their alpha is left as it was.
			if (_baseStyles.IsDarkText())
			{
				_userWonImageView.SetImageResource(Resource.Drawable.icon_battle_won);
				_userWonImageView.Alpha = (float)0.65;
				_userLostImageView.SetImageResource(Resource.Drawable.icon_battle_lost);
				_userLostImageView.Alpha = (float)0.65;

				_oppWonImageView.SetImageResource(Resource.Drawable.icon_battle_won);
				_oppWonImageView.Alpha = (float)0.65;
				_oppLostImageView.SetImageResource(Resource.Drawable.icon_battle_lost);
				_oppLostImageView.Alpha = (float)0.65;
			}
			else
			{
				_userWonImageView.SetImageResource(Resource.Drawable.icon_battle_won_white);
				_userLostImageView.SetImageResource(Resource.Drawable.icon_battle_lost_white);

				_oppWonImageView.SetImageResource(Resource.Drawable.icon_battle_won_white);
				_oppLostImageView.SetImageResource(Resource.Drawable.icon_battle_lost_white);
			}

			_userWonTextView.SetTextColor(_baseStyles.ColorText.GetValue());
			_userLostTextView.SetTextColor(_baseStyles.ColorText.GetValue());
			_userNameTextView.SetTextColor(_baseStyles.ColorText.GetValue()); 

			_oppUnknownTextView.SetTextColor(_baseStyles.ColorText.GetValue());
			_oppWonTextView.SetTextColor(_baseStyles.ColorText.GetValue());
			_oppLostTextView.SetTextColor(_baseStyles.ColorText.GetValue());
			_oppNameTextView.SetTextColor(_baseStyles.ColorText.GetValue());

			_battleStatsVsTextView.SetTextColor(_baseStyles.ColorText.GetValue());

			// The two panels get different backgrounds, while all four strokes take the page
			// background colour.
			_userLayout.SetBackgroundColor(_baseStyles.Expose2.GetValue());
			_userVerticalStroke.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());
			_userHorizontalStroke.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());
			_oppLayout.SetBackgroundColor(_baseStyles.Shade1.GetValue());
			_oppVerticalStroke.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());
			_oppHorizontalStroke.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());
		}

		void PerformFirstAnimation()
		{
			// Raised before anything else, so a pause still waiting from a previous resume is
			// cancelled.
			_animationSequence++;
			// Measured with unspecified specs so heights exist for the start and end positions
			// before layout.
			_userLayout.Measure(0, 0);
			_oppLayout.Measure(0, 0);
			_root.Measure(0, 0);
			int viewHeight = getViewHeight();
			// User panel starts just above the top edge and opponent panel just below the usable
			// height. Example: height 1800, opponent panel 500 ends at y = 1300.
			_userLayout.SetY(-_userLayout.MeasuredHeight);
			_oppLayout.SetY(viewHeight);
			
			// With one value given, each animator runs from the y set just above to this target.
			// For the user panel that is from -height to 0.
			_userLayoutAnim = ObjectAnimator.OfFloat(_userLayout, "y", 0);
			_oppLayoutAnim = ObjectAnimator.OfFloat(_oppLayout, "y", viewHeight - _oppLayout.MeasuredHeight);

			// The panels become visible only after they have been placed off-screen, so they do
			// not show up at their layout positions first.
			_userLayout.Visibility = ViewStates.Visible;
			_oppLayout.Visibility = ViewStates.Visible;
			AnimationHelper.AnimateViews(HandleFirstAnimationDone, ANIMATION_DURATION, _userLayoutAnim, _oppLayoutAnim);
		}

		void PerformSecondAnimation()
		{
			// Reverses the entrance: each panel goes back to its start position. The heights
			// measured in PerformFirstAnimation are reused, and only viewHeight is worked out
			// again.
			int viewHeight = getViewHeight();

			_userLayoutAnim = ObjectAnimator.OfFloat(_userLayout, "y", -_userLayout.MeasuredHeight);
			_oppLayoutAnim = ObjectAnimator.OfFloat(_oppLayout, "y", viewHeight);

			AnimationHelper.AnimateViews(HandleSecondAnimationDone, ANIMATION_DURATION, _userLayoutAnim, _oppLayoutAnim);
		}

		void HandleFirstAnimationDone(object sender, EventArgs e)
		{
			_battleStatsVsTextView.Visibility = ViewStates.Visible;
			// Captured on the UI thread before the wait, so the pool thread compares it with the
			// current value afterwards.
			int sequence = _animationSequence;

			ThreadPool.QueueUserWorkItem(_o =>
			{
				// Keeps the "vs" text up for ANIMATION_BREAK ms off the UI thread; skipped if the
				// fragment is detached or the sequence was started again by then.
				Thread.Sleep(ANIMATION_BREAK);
				// Activity is read once into a local, so the null check and RunOnUiThread use the
				// same reference.
				var activity = Activity;
				if (activity == null)
				{
					return;
				}

				// The view changes are sent back to the UI thread. IsAdded is checked again there,
				// because the fragment may have been detached after the check above.
				activity.RunOnUiThread(() =>
				{
					if (!IsAdded || sequence != _animationSequence)
					{
						return;
					}

					// Invisible rather than Gone, so the "vs" text keeps its space in the layout
					// while it is hidden.
					_battleStatsVsTextView.Visibility = ViewStates.Invisible;
					PerformSecondAnimation();
				});
			});
		}

		void HandleSecondAnimationDone(object sender, EventArgs e)
		{  
			// With no subscriber the sequence simply ends; nothing else happens when it completes.
			if (AnimationDone != null)
			{
				AnimationDone(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Screen height minus the system status bar height, when that dimension resource exists;
		/// otherwise the full display height.
		/// </summary>
		int getViewHeight()
		{  
			int deviceHeight = Resources.DisplayMetrics.HeightPixels;
			int statusBarHeight = 0;
			// GetIdentifier returns 0 when the dimension does not exist, and then the status bar
			// height stays 0.
			int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
			if (resourceId > 0)
			{
				statusBarHeight = Resources.GetDimensionPixelSize(resourceId);
			}
			// Example: a display 1920 pixels high with a 72-pixel status bar gives 1848.
			return deviceHeight - statusBarHeight;
		}
	}
}
