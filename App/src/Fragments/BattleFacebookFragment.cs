/*
 * Shows a list of battle players with an invite-friends button, bound to a BattleFacebookViewModel
 * that the constructor creates itself. OnCreateView looks up the views, sets their localized texts
 * and attaches an empty player adapter. After that, the view-model's change notifications drive
 * the screen: IsBusy toggles the progress overlay, and BattlePlayerViewModelList is handed to the
 * adapter. OnResume either runs a pending RetryCommand once and clears it, or runs
 * LoadDataCommand.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Command;
using Ixsavik.Toolkit;
using System.ComponentModel;
using Android.Support.V4.App;
using App.Views;
using App.Core.Styles;
using App.Adapters;
using App.Core.ViewModel;
using App.Core;

namespace App.Fragments
{
	public class BattleFacebookFragment : BaseFragment
	{
		NormalButton _inviteFriendsButton;
		BaseTextView _title;
		ListView _battleFacebookListview;
		BattlePlayerAdapter _battlePlayerAdapter;
		RelativeLayout _progressLayout;

		/// <summary>
		/// Cast of the shared base field. It yields null when _viewModelBase is not a
		/// BattleFacebookViewModel, and ViewModelToView guards against that case.
		/// </summary>
		BattleFacebookViewModel _battleFacebookViewModel { get { return _viewModelBase as BattleFacebookViewModel; } }

		public BattleFacebookFragment()
		{
			_viewModelBase = new BattleFacebookViewModel();
			// Colour schema built from two colour names. InitBaseStyles later pushes it to the
			// button and the adapter.
			_baseStyles = BaseStyles.GetSchema(ColorName.ColorNameB, ColorName.ColorNameE);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);

			_inviteFriendsButton = view.FindViewById<NormalButton>(Resource.Id.fragmentBattleFacebookInvitFriendsButton);
			_inviteFriendsButton.Text = TogetherStrings.Localize("BattleFacebookViewInviteFriendsButton");

			_title = view.FindViewById<BaseTextView>(Resource.Id.fragmentBattleFacebookTitle);
			_title.Text = TogetherStrings.Localize("BattleFacebookViewTitle");

			_progressLayout = view.FindViewById<RelativeLayout>(Resource.Id.ProgressLayout);

			_battleFacebookListview = view.FindViewById<ListView>(Resource.Id.fragmentBattleFacebookListView);
			// The adapter starts with no player list. It is only filled when a
			// BattlePlayerViewModelList change arrives.
			_battlePlayerAdapter = new BattlePlayerAdapter(Activity);
			_battleFacebookListview.Adapter = _battlePlayerAdapter;

			// Must run after every lookup above, because it dereferences both the button and the
			// adapter.
			InitBaseStyles();

			return view;
		}

		public override void RegisterUIEventListeners()
		{
			base.RegisterUIEventListeners();

			// Stays paired with the removal in UnRegisterUIEventListeners; adding without removing
			// would attach the handler twice and run it twice per click.
			_inviteFriendsButton.Click += _inviteFriendsButton_Click;
		}

		public override void UnRegisterUIEventListeners()
		{
			base.UnRegisterUIEventListeners();

			_inviteFriendsButton.Click -= _inviteFriendsButton_Click;
		}

		public override void InitBaseStyles()
		{
			if (_baseStyles == null)
			{
				return;
			}

			base.InitBaseStyles();
			_inviteFriendsButton.SetColors(_baseStyles);
			_battlePlayerAdapter.Styles = _baseStyles;
		}

		public override void OnResume()
		{
			base.OnResume();
			AnalyticsHelper.Instance.SendView("Battle", "Facebook", null);

			if (_viewModelBase != null)
			{
				// A pending retry replaces the normal load for this one resume. Clearing it
				// afterwards makes the next resume fall back to LoadDataCommand.
				if (_viewModelBase.RetryCommand != null)
				{
					_viewModelBase.RetryCommand.Execute(null);
					_viewModelBase.RetryCommand = null;
				}
				else
				{
					_viewModelBase.LoadDataCommand.Execute(null);
				}
			}
		}

		protected override void ViewModelToView()
		{
			if (_battleFacebookViewModel == null)
			{
				return;
			}
		}

		protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.HandleViewModelPropertyChanged(sender, e);

			if (e.PropertyName == "IsBusy")
			{
				if (_battleFacebookViewModel.IsBusy)
				{
					_progressLayout.Visibility = ViewStates.Visible;
				}
				else
				{
					_progressLayout.Visibility = ViewStates.Gone;
				}
			}

			if (e.PropertyName == "BattlePlayerViewModelList")
			{
				// Handing over the list alone does not refresh the ListView. NotifyDataSetChanged
				// makes it rebuild its rows from the adapter.
				_battlePlayerAdapter.BattlePlayerList = _battleFacebookViewModel.BattlePlayerViewModelList;
				_battlePlayerAdapter.NotifyDataSetChanged();
			}
		}

		void _inviteFriendsButton_Click(object sender, System.EventArgs e)
		{
			HandleButtonInviteFriends();
		}

		protected override int LayoutResource
		{
			get { return Resource.Layout.fragment_battle_facebook; }
		}
	}
}
