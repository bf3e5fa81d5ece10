/*
 * Builds the battle home screen: four navigation buttons above a list of open challenges, all
 * driven by a BattleHomeViewModel. NewInstance stores the launch flags in the arguments bundle,
 * and OnCreate copies them into a new view model. Each OnResume then runs either a pending retry
 * or a fresh load. Changes to the view model's properties come back through
 * HandleViewModelPropertyChanged, which toggles the busy and ready views, refills the list and
 * updates the count badge. When ScrollToChallenges is set, the first list update stretches the
 * page so the challenge section can reach the top, scrolls there once and then clears the flag.
 */
using System;
using System.ComponentModel;
using Android.Animation;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Adapters;
using App.Core;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Views;
using GalaSoft.MvvmLight.Command;

namespace App.Fragments
{
	public class BattleHomeFragment : BaseFragment
	{
		/// <summary>
		/// Bundle keys shared by NewInstance, which writes the values, and OnCreate, which reads
		/// them back.
		/// </summary>
		const string ScrollToChallengesKey = "ScrollToChallenges";
		const string IsChallengeViewKey = "IsChallengeView";
		const string JumpToResultKey = "JumpToResult";

		#region UI references

		RelativeLayout _fragmentHomeLayout; 

		ScrollView _scrollView;  
		RelativeLayout _progressLayout;
		ProgressBar _spinner;
		HomeButton _randomButton;
		HomeButton _facebookFriendsButton;
		HomeButton _searchButton;
		HomeButton _historyButton;
		ListView _battleChallengeListView;
		BattleOpenChallengeAdapter _battleChallengeAdapter;
		BaseTextView _battleChallengeTitle;
		BaseTextView _emptyChallengeText; 
		/// <summary>
		/// Spacer view whose height is set in performScrollToOpenChallenge so that the page is tall
		/// enough to scroll the challenges to the top.
		/// </summary>
		View _fillEmptySpaceView; 
		LinearLayout _challengeCountView;
		BaseTextView _challengeCountTextView; 

		#endregion

		#region ViewModel

		/// <summary>
		/// The as cast yields null when _viewModelBase is unset or holds another view model type,
		/// which the null checks further down rely on.
		/// </summary>
		BattleHomeViewModel BattleHomeViewModel
		{
			get
			{ 
				return _viewModelBase as BattleHomeViewModel;
			}
		}

		#endregion
			
		public static BattleHomeFragment NewInstance(bool scrollToChallenges, bool isChallengeView, int jumpToResult = 0)
		{
			var fragment = new BattleHomeFragment()
			{
				Arguments = new Bundle()
			};
			fragment.Arguments.PutBoolean(ScrollToChallengesKey, scrollToChallenges);
			fragment.Arguments.PutBoolean(IsChallengeViewKey, isChallengeView);
			fragment.Arguments.PutInt(JumpToResultKey, jumpToResult);
			return fragment;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{ 
			// Bundle lookups fall back to false and 0 when a key is absent, so a fragment built
			// without NewInstance gets default flags.
			var scroll = Arguments.GetBoolean(ScrollToChallengesKey);
			var isChallengeView = Arguments.GetBoolean(IsChallengeViewKey);
			_viewModelBase = new BattleHomeViewModel
			{
				ScrollToChallenges = scroll,
				IsChallengeView  = isChallengeView, 
				JumpToResult = Arguments.GetInt(JumpToResultKey),
			};
			_baseStyles = BattleHomeViewModel.Styles; 
			base.OnCreate(savedInstanceState); 
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = base.OnCreateView(inflater, container, savedInstanceState);

			_fragmentHomeLayout = view.FindViewById<RelativeLayout>(Resource.Id.fragmentHomeLayout);

			_scrollView = view.FindViewById<ScrollView>(Resource.Id.svBattleMain);  
			_progressLayout = view.FindViewById<RelativeLayout>(Resource.Id.progress_layout);
			_spinner = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
			_randomButton = view.FindViewById<HomeButton>(Resource.Id.battleHomeRandom);
			_facebookFriendsButton = view.FindViewById<HomeButton>(Resource.Id.battleHomeFacebookFriends);
			_searchButton = view.FindViewById<HomeButton>(Resource.Id.battleHomeSearch);
			_historyButton = view.FindViewById<HomeButton>(Resource.Id.battleHomeHistory);

			BaseStyles localStyle = BaseStyles.GetSchema(ColorName.BlueBattle, ColorName.OrangeBattle);
			_randomButton.BarItemView.UpdateViewContent(localStyle, TogetherStrings.Localize("BattleButtonRandom").ToUpper(), true, false, false, null);
			_facebookFriendsButton.BarItemView.UpdateViewContent(localStyle, TogetherStrings.Localize("BattleButtonFacebookFriends").ToUpper(), true, false, false, null);	
			_searchButton.BarItemView.UpdateViewContent(localStyle, TogetherStrings.Localize("BattleButtonSearch").ToUpper(), true, false, false, null);
			_historyButton.BarItemView.UpdateViewContent(localStyle, TogetherStrings.Localize("BattleButtonHistory").ToUpper(), true, false, false, null);
			_randomButton.BarItemView.IconImageView.SetImageResource(Resource.Drawable.icon_battle_random);
			_facebookFriendsButton.BarItemView.IconImageView.SetImageResource(Resource.Drawable.icon_battle_facebook);
			_searchButton.BarItemView.IconImageView.SetImageResource(Resource.Drawable.icon_battle_search);
			_historyButton.BarItemView.IconImageView.SetImageResource(Resource.Drawable.icon_battle_history);

			_battleChallengeTitle = view.FindViewById<BaseTextView>(Resource.Id.battle_main_challenge_title);
			_battleChallengeTitle.Text = TogetherStrings.Localize("BattleChallengeTitle");
			_battleChallengeTitle.SetTextColor(_baseStyles.ColorText.GetValue());

			_emptyChallengeText = view.FindViewById<BaseTextView>(Resource.Id.battle_main_no_challenge_text);
			_emptyChallengeText.Text = TogetherStrings.Localize("EmptyBattleChallengeText");
			_emptyChallengeText.SetTextColor(_baseStyles.ColorText.GetValue());


			_challengeCountView = view.FindViewById<LinearLayout>(Resource.Id.battle_main_challenge_count_layout);  
			_challengeCountTextView = view.FindViewById<BaseTextView>(Resource.Id.battle_main_challenge_count_text);  

			_battleChallengeListView = view.FindViewById<ListView>(Resource.Id.battle_main_challenge_list); 
			_battleChallengeAdapter = new BattleOpenChallengeAdapter(Activity);
			_battleChallengeListView.Adapter = _battleChallengeAdapter;

			_fillEmptySpaceView = view.FindViewById<View>(Resource.Id.battle_main_fill_empty_space);
				
			InitBaseStyles();

			return view;
		}

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.content_battle_home;
			}
		}

		public override void OnResume()
		{
			base.OnResume();

			// The analytics view name records whether the screen was opened to jump straight to
			// the challenges.
			if (BattleHomeViewModel != null && BattleHomeViewModel.ScrollToChallenges)
			{
				AnalyticsHelper.Instance.SendView("Battle", "Challenges");
			}
			else
			{
				AnalyticsHelper.Instance.SendView("Battle");
			}

			if (_viewModelBase != null)
			{
				// A pending retry replaces the normal load for this resume and is cleared, so it
				// runs only once and the next resume loads normally.
				if (_viewModelBase.RetryCommand != null)
				{
					_viewModelBase.RetryCommand.Execute(null);
					_viewModelBase.RetryCommand = null;
					return;
				}
				_viewModelBase.LoadDataCommand.Execute(null);
			}
		}

		public override void OnPause()
		{
			base.OnPause();
			// Row taps cannot start a battle while paused; UpdateIsReady turns this back on from
			// IsReady.
			_battleChallengeAdapter.CanPerformBattle = false;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			BattleHomeViewModel.SetLastChallengeViewTime();
		}

		public override void InitBaseStyles()
		{
			// Without styles the method returns before touching the adapter or the title views.
			if (_baseStyles == null)
			{
				return;
			}
			base.InitBaseStyles();

			_battleChallengeAdapter.BaseStyles = _baseStyles;
			_battleChallengeTitle.SetBackgroundColor(_baseStyles.ColorSubHeaderBackground.GetValue());
			_emptyChallengeText.SetBackgroundColor(_baseStyles.ColorBackgroundChallengeEven.GetValue());
		}

		#region ViewModel Methods

		/// <summary>
		/// Only the ready and busy state is synced here; the list and the badge change only on
		/// their own property notifications.
		/// </summary>
		protected override void ViewModelToView()
		{
			if (_viewModelBase == null)
			{
				return;
			}

			UpdateIsReady();

			UpdateIsBusy();
		}

		#endregion

		#region Event Listeners

		public override void RegisterUIEventListeners()
		{
			base.RegisterUIEventListeners();
			_randomButton.Click += _randomButton_Click;
			_facebookFriendsButton.Click += _facebookFriendsButton_Click;
			_searchButton.Click += _searchButton_Click;
			_historyButton.Click += _historyButton_Click;
		}

		public override void UnRegisterUIEventListeners()
		{
			base.UnRegisterUIEventListeners();
			_randomButton.Click -= _randomButton_Click;
			_facebookFriendsButton.Click -= _facebookFriendsButton_Click;
			_searchButton.Click -= _searchButton_Click;
			_historyButton.Click -= _historyButton_Click;
		}

		/// <summary>
		/// Property names are matched as plain strings, so they must equal the view model's
		/// property names exactly.
		/// </summary>
		protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.HandleViewModelPropertyChanged(sender, e);
			if (e.PropertyName == "IsReady")
			{
				UpdateIsReady();
			}

			if (e.PropertyName == "IsBusy")
			{
				UpdateIsBusy();
			}

			if (e.PropertyName == "BattleChallengeViewModels")
			{
				UpdateBattleChallenges();
			}

			if (e.PropertyName == "NewChallengeCount")
			{
				UpdateNewChallengeCount();
			}
		}

		#endregion

		#region UI Update Methods

		void UpdateIsReady()
		{
			_battleChallengeAdapter.CanPerformBattle = BattleHomeViewModel.IsReady;
			// The whole scrolling content stays hidden until the view model reports it is ready.
			_scrollView.Visibility = BattleHomeViewModel.IsReady ? ViewStates.Visible : ViewStates.Gone;
		}

		void UpdateIsBusy()
		{
			_spinner.Visibility = BattleHomeViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
			_progressLayout.Visibility = BattleHomeViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
		}

		void UpdateBattleChallenges()
		{
			if (BattleHomeViewModel == null)
			{
				return;
			}
			_battleChallengeTitle.Visibility = ViewStates.Visible;

			// The empty-state text shows only when the challenge collection has no items.
			if (BattleHomeViewModel.BattleChallengeViewModels.Count > 0)
			{
				_emptyChallengeText.Visibility = ViewStates.Gone;
			}
			else {
				_emptyChallengeText.Visibility = ViewStates.Visible;
			}  

			_battleChallengeAdapter.BattleOpenChallenges = BattleHomeViewModel.BattleChallengeViewModels;
			_battleChallengeAdapter.NotifyDataSetChanged();
			// The list sits inside the outer scroll view, so its height is set to the full height
			// of its rows to lay out every row.
			SetListViewHeightBasedOnChildren(_battleChallengeListView);

			if (BattleHomeViewModel.ScrollToChallenges)
			{
				performScrollToOpenChallenge();
			}
		}

		void UpdateNewChallengeCount()
		{ 
			_challengeCountView.Visibility = BattleHomeViewModel.NewChallengeCount > 0 ? ViewStates.Visible : ViewStates.Gone;
			_challengeCountTextView.Text = BattleHomeViewModel.NewChallengeCount.ToString();
		} 

		void performScrollToOpenChallenge()
		{
			// The flag is cleared at the end of the block, so only the first list update after
			// launch scrolls.
			if (BattleHomeViewModel.ScrollToChallenges)
			{ 
				// Post defers the work until after layout, when the heights read inside are
				// measured; for example, a 1800 px layout minus a 600 px list and a 100 px title
				// gives a 1100 px filler.
				_fillEmptySpaceView.Post(() => { 
					var emptySpaceHeightNeeded = _fragmentHomeLayout.Height - (_battleChallengeListView.Height + _battleChallengeTitle.Height); 

					if (emptySpaceHeightNeeded > 0)
					{
						var layout = _fillEmptySpaceView.LayoutParameters;
						layout.Height = emptySpaceHeightNeeded;
						_fillEmptySpaceView.LayoutParameters = layout;
						_scrollView.RequestLayout();
					} 

					// Posted again so the scroll runs after the layout pass requested above has
					// applied the filler height.
					_scrollView.Post(() => {   
						// Scrolls down four button heights, for example 4 × 150 px = 600 px, to
						// pass the four navigation buttons.
						_scrollView.SmoothScrollTo(0, _randomButton.Height * 4);
					});
				});

				_randomButton.Measure(0, 0);
				_scrollView.SmoothScrollingEnabled = true;
				BattleHomeViewModel.ScrollToChallenges = false;
			}
		}
	
		#endregion

		#region User Events

		/// <summary>
		/// Each button handler forwards its click to a view model navigation command with no
		/// parameter.
		/// </summary>
		void _historyButton_Click(object sender, EventArgs e)
		{
			BattleHomeViewModel.NavigateToHistoryCommand.Execute(null);
		}

		void _facebookFriendsButton_Click(object sender, EventArgs e)
		{
			BattleHomeViewModel.NavigateToFacebookCommand.Execute(null);
		}

		void _randomButton_Click(object sender, EventArgs e)
		{
			BattleHomeViewModel.NavigateToBattleRandomCommand.Execute(null);
		}

		void _searchButton_Click(object sender, EventArgs e)
		{
			BattleHomeViewModel.NavigateToSearchCommand.Execute(null);
		}
			
		#endregion
		
		/// <summary>
		/// Each row is built by the adapter with no recycled view and measured unconstrained (0,
		/// 0). Row heights plus padding plus one divider between each pair of rows give the height;
		/// for example, three 100 px rows, 10 px padding top and bottom and a 2 px divider give 300
		/// + 20 + 4 = 324 px.
		/// </summary>
		public void SetListViewHeightBasedOnChildren(ListView listView)
		{ 
			if (listView.Adapter == null)
			{
				return;
			}

			Int32 totalHeight = listView.PaddingTop + listView.PaddingBottom;

			for (int i = 0; i < listView.Count; i++)
			{
				View item = listView.Adapter.GetView(i, null, listView);
				if (item.GetType() == typeof(ViewGroup))
				{
					item.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
				}

				item.Measure(0, 0);
				totalHeight += item.MeasuredHeight;
			}  
			// With zero rows there is no divider, so the height is the padding alone.
			listView.LayoutParameters.Height = totalHeight + (listView.DividerHeight * Math.Max(listView.Count - 1, 0));
		}

		/// <summary>
		/// Cancelling the error prompt closes the whole hosting activity, not just this fragment.
		/// </summary>
		protected override void HandleErrorButtonCancel()
		{
			Activity.Finish();
		}
	}
}
